/*
 * Sends control, diagnostic and file-transfer requests to signage monitors and blocks until their
 * replies come back through AsyncServer events. The static constructor subscribes handlers to the
 * shared server. ReceiveDataEventHandler stores the reply text in static fields (_ccSubString for
 * control and transfer replies, _subString for diagnostic ones) and signals the auto-reset recEvt.
 * Each request builds a packet, sends it over the server's session for the device, then waits on
 * recEvt up to _timeOut before parsing the stored text. All requests share these fields and the
 * one wait handle, so a reply releases whichever wait is pending. Session methods add StateMachine
 * and Locker bookkeeping around these requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Timers;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using Enum = SELSALIO.SignageMonitor.SDK.Core.CommonObject.Enum;
using Newtonsoft.Json;
using SELSALIO.SignageMonitor.SDK.Core.LogManager;


namespace SELSALIO.SignageMonitor.SDK.Core.NetworkManager
{
    public class NetworkHandler
    {
        private static ReaderWriterLock _rwLock = new ReaderWriterLock();
        /// <summary>
        /// Set by CreateTimeOutTcpClient and disposed when each request's using block ends; every
        /// request reuses this one static field.
        /// </summary>
        private static TcpClient _commandClient = null;
        /// <summary>
        /// Raw reply text of the last WOLRequest, kept until ProtocolParser.WOLParse reads it.
        /// </summary>
        private static string _recDataStr = null;
        private static System.Timers.Timer _timer = null;
        /// <summary>
        /// Counts one-second ticks of _timer; StartTimer resets it to zero and OnTimedEvent adds
        /// one per tick.
        /// </summary>
        private static int _timeOutCount;
        private static int _timeOut;
        /// <summary>
        /// Last diagnostic reply text; FileTransferEventHandler also overwrites it with parsed
        /// transfer payloads.
        /// </summary>
        private static string _subString = string.Empty;
        /// <summary>
        /// Last control or transfer reply message; the session methods also write the direct reply
        /// of RequestSocket.Request here.
        /// </summary>
        private static string _ccSubString = string.Empty;
        /// <summary>
        /// Shared server whose events fill the reply fields and whose ClientSessions carry every RC
        /// and DG packet sent by this class.
        /// </summary>
        public static AsyncServer _hServer = new AsyncServer();

        /// <summary>
        /// Runs once, before the class is first used. An instance is created here because two of
        /// the handlers are instance methods; the subscriptions keep that instance referenced by
        /// the server.
        /// </summary>
        static NetworkHandler()
        {
            NetworkHandler handler = new NetworkHandler();
            _hServer.ReceiveEvent += handler.ReceiveDataEventHandler;
            _hServer.DiagnosisEvent += handler.ReceiveDiagnosisEventHandler;
            _hServer.FileTransferEvent += FileTransferEventHandler;
        }

        public void StartServer(List<NetworkInterface> addrList)
        {
            _hServer.RunServer(addrList);
        }

        /// <summary>
        /// Restarts listening only for connections the state machine does not mark Disconnected;
        /// when none remain, the server is not started.
        /// </summary>
        public static void RecoveryStart()
        {
            List<NetworkInterface> list = StateMachine.ConnectionList.Values.ToList();
            list.RemoveAll(n => n.Status == Enum.State.Disconnected);
            if(list.Count > 0) _hServer.RunServer(list);
        }

        /// <summary>
        /// AutoReset: each Set releases exactly one WaitOne and then clears itself. A reply that
        /// arrives before the wait starts is still consumed by that wait, so the session methods
        /// call Reset first to drop a stale signal.
        /// </summary>
        private static EventWaitHandle recEvt = new EventWaitHandle(false, EventResetMode.AutoReset);

        public static event EventHandler<ReceiveEventArgs> DiagnosisEvent;
        public static event EventHandler<ReceiveEventArgs> FileTranceferEvent;

        /// <summary>
        /// Called after ReceiveDataEventHandler has stored the reply. Every reply reaches
        /// DiagnosisEvent subscribers. File-transfer replies also reach FileTranceferEvent through
        /// a new args object that shares the same Data. Both events are raised with a null sender.
        /// </summary>
        protected virtual void OnReceiveDataEvent(ReceiveEventArgs e)
        {
            if (DiagnosisEvent != null)
                DiagnosisEvent(null, e);

            if (e.Data is TFCommandResponse)
            {
                ReceiveEventArgs clone = new ReceiveEventArgs() { Data = e.Data, IP = e.IP, Port = e.Port };
                if (FileTranceferEvent != null)
                    FileTranceferEvent(null, clone);
            }
        }

        /// <summary>
        /// Compares the reply command with the known transfer commands, ignoring case. Start and
        /// Transfer both store the parsed payload in _subString, and Cancel changes nothing. When
        /// Data is not a TFCommandResponse, the as-cast gives null and the resulting exception is
        /// swallowed, as is any parsing exception.
        /// </summary>
        public static void FileTransferEventHandler(object sender, ReceiveEventArgs e)
        {
            try
            {
                if ((e.Data as TFCommandResponse).Command.ToLower() == TransFileCommand.GetCommand("Start").ToLower())
                {
                    _subString = FileTransferParsing(ref e);
                }
                else if ((e.Data as TFCommandResponse).Command.ToLower() == TransFileCommand.GetCommand("Transfer").ToLower())
                {
                    _subString = FileTransferParsing(ref e);
                }
                else if ((e.Data as TFCommandResponse).Command.ToLower() == TransFileCommand.GetCommand("Cancel").ToLower())
                {

                }
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Returns the text after the first separator. The leading mark characters and the
        /// surrounding CR/LF are removed from it.
        /// </summary>
        private static string FileTransferParsing(ref ReceiveEventArgs e)
        {
            // The separator is newline, the start mark as a single character, newline; a reply
            // without it yields one part, and _subs[1] then throws, which the caller's catch
            // swallows.
            string cutString = new string(
                new char[] { '\n', (char)(byte)TransFileCommand.TransStartMark, '\n' });

            if (cutString != null)
            {
                string[] _subs = e.Data.ToString().Split(new string[] { cutString }, StringSplitOptions.None);

                var dropWord = TransFileCommand.StartMark + TransFileCommand.SeperateMark;
                // TrimStart treats dropWord as a set of characters, so any leading run of those
                // characters is removed, not just one copy of the string.
                var parsing = _subs[1].TrimStart(dropWord.ToCharArray()).Trim('\n', '\r');

                return parsing;
            }
            return null;
        }

        /// <summary>
        /// Chooses what to store by the reply's runtime type. Every reply, whatever its type, is
        /// passed on to OnReceiveDataEvent.
        /// </summary>
        private void ReceiveDataEventHandler(object sender, ReceiveEventArgs e)
        {
            if (e.Data is ControlCommandResponse)
            {
                _ccSubString = e.Message;
                Logger.Log.DebugFormat(" ReceiveEventHandler  {0}", _ccSubString);
                recEvt.Set();
            }
            else if (e.Data is DiagnosisCommandResponse)
            {
                _subString = e.Message;
                recEvt.Set();
            }
            else if(e.Data is MNTCommandResponse)
            {
                MNTCommandResponse resp = e.Data as MNTCommandResponse;
                // MNT replies do not signal recEvt. They only add the reporting device's IP to the
                // stored entry's NoFixIPList.
                AddRecoveryList(resp.inf);
            }
            else if(e.Data is WOLCommandResponse)
            {
                // WOL replies release a waiter without storing any text.
                recEvt.Set();
            }
            else if (e.Data is TFCommandResponse)
            {
                _ccSubString = e.Message;
                recEvt.Set();
            }
            OnReceiveDataEvent(e);
            return;
        }

       

        private void ReceiveDiagnosisEventHandler(object sender, ReceiveEventArgs e)
        {
            Logger.Log.DebugFormat("diagnosis data {0}, {1}", sender, e.Data.ToString());
        }


        /// <summary>
        /// Replaces any existing timer with a fresh one and recomputes the limit from ni.TimeOut.
        /// This must run before the WaitOne that reads _timeOut.
        /// </summary>
        public static void StartTimer(NetworkInterface ni)
        {
            // The same value is used both as milliseconds for WaitOne and as the tick limit for
            // the one-second timer, so TimeOut 1000 means 5000 ticks of the timer but 5000
            // ms of waiting.
            _timeOut = ni.TimeOut * 5;
            _timeOutCount = 0;
            if (_timer != null)
                StopTimer();
            // One-second interval with AutoReset, so the timer fires repeatedly until StopTimer
            // runs.
            _timer = new System.Timers.Timer(1000);
            _timer.Elapsed += OnTimedEvent;
            _timer.AutoReset = true;
            _timer.Start();
        }

        public static void StopTimer()
        {
            _timer.Stop();
            _timer.Dispose();
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer stops once the count reaches the limit, and the
        /// count is still incremented on that last tick.
        /// </summary>
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            Logger.Log.DebugFormat("count is {0}", _timeOutCount);

            if (_timeOutCount >= _timeOut)
            {
                StopTimer();
            }

            _timeOutCount++;
        }

        public static void SearchMonitors(string searchKeyword, int port, int timeOut, out IList<string> foundMonitors)
        {
            Logger.Log.DebugFormat("SearchMonitors port is {0}", port);
            RequestSocket.SearchMonitors(searchKeyword, port, timeOut, out foundMonitors);
        }

        /// <summary>
        /// Takes the command code from the first three bytes of cliCommand decoded as UTF-8, so
        /// cliCommand must hold at least three bytes; for example, bytes 0x41 0x42 0x43 give the
        /// code "ABC".
        /// </summary>
        private static bool RequestControl(NetworkInterface inf, byte[] cliCommand, out string cliResponse)
        {
            return RequestControl(inf, Encoding.UTF8.GetString(new byte[] { cliCommand[0], cliCommand[1], cliCommand[2] }), cliCommand, out cliResponse);
        }

        /// <summary>
        /// Sequence: validate, register StartRC, send an RC packet, wait for the async reply, parse
        /// _ccSubString, then tear down on StopRC. Returns false on invalid input or timeout;
        /// cliResponse stays null in those cases.
        /// </summary>
        private static bool RequestControl(NetworkInterface inf, string cliCommandCode, byte[] cliCommand, out string cliResponse)
        {
            int result = -1;
            ControlCommandResponse ccResp;
            cliResponse = null;

            // A null cliCommand is built from the code inside CheckPacketObjectOption.
            result = CheckPacketObjectOption(inf, cliCommandCode, ref cliCommand);
            if (result != 0)
                return false;

            // The TcpClient only exists for the length of this block; the packet itself goes
            // through the server's session for inf. The client is disposed on the timeout return
            // too.
            using (_commandClient = CreateTimeOutTcpClient(inf))
            {
                if (cliCommandCode.Equals(MdmCommand.StartRC))
                {
                    StateMachine.AddConnectionInfo(inf);
                }

                // result is always 0 at this point, because any nonzero value returned earlier.
                Tuple<int, IPAddress, int, byte[]> param = new Tuple<int, IPAddress, int, byte[]>(result, inf.IP, inf.Port, cliCommand);
                byte[] strBuffer = ProtocolBuilder.BuildPacket(PacketType.RC, param);
                _hServer.ClientSessions[inf].Server.Send(strBuffer);

                // StartTimer sets _timeOut as TimeOut * 5; for example, TimeOut 1000 gives a
                // 5000 ms wait.
                StartTimer(inf);
                if (recEvt.WaitOne(_timeOut) == false)
                {
                    NotifyHandler.TimeOutHandling(inf, ConnectionType.control);
                    return false;
                }
                // _ccSubString was written by ReceiveDataEventHandler just before it signalled
                // recEvt.
                ccResp = ProtocolParser.ControlParse(_ccSubString);
                cliResponse = ccResp.ToString();

                if (cliCommandCode.Equals(MdmCommand.StopRC))
                {
                    // Only inf's session ends, and it is not recovered; the other sessions stay.
                    _hServer.DeleteRecoveryList(inf);
                    using (SocketAsyncEventArgs session = _hServer.GetCurrentNetworkInfo(inf))
                        if (session != null)
                            _hServer.RemoveMNTItem(session);
                    StateMachine.RemoveConnectionInfo(inf);
                }
                return true;
            }
        }

        /// <summary>
        /// Returns 0 when a command is available and inf is not null, otherwise -1. When cliCommand
        /// is null, it may be replaced with the command for the given code.
        /// </summary>
        private static int CheckPacketObjectOption(NetworkInterface inf, string cliCommandCode, ref byte[] cliCommand)
        { 
            if (cliCommand == null)
            {
                cliCommand = ControlCommand.GetCommand(cliCommandCode);
            }

            if (cliCommand == null )
            {
                return -1;
            }

            if (inf == null)
            {
                return -1;
            }

            return 0;
        }

        private static bool RequestSendData(NetworkInterface inf, byte[] cliCommand, out string cliResponse)
        {
            return RequestSendData(inf, Encoding.UTF8.GetString(new byte[] { cliCommand[0], cliCommand[1], cliCommand[2] }), cliCommand, out cliResponse);
        }

        /// <summary>
        /// Unlike RequestControl, this path does not validate inf or cliCommand; it sends a DG
        /// packet and waits the same way.
        /// </summary>
        private static bool RequestSendData(NetworkInterface inf, string cliCommandCode, byte[] cliCommand, out string cliResponse)
        {
            byte[] byteArray;
            cliResponse = null;
            using (_commandClient = CreateTimeOutTcpClient(inf))
            {
                Tuple<int, IPAddress, int, byte[]> param = new Tuple<int, IPAddress, int, byte[]>(0, inf.IP, inf.Port, cliCommand);
                byte[] strBuffer = ProtocolBuilder.BuildPacket(PacketType.DG, param);
                _hServer.ClientSessions[inf].Server.Send(strBuffer);

                StartTimer(inf);
                if (recEvt.WaitOne(_timeOut) == false)
                {
                    NotifyHandler.TimeOutHandling(inf, ConnectionType.sendData);
                    return false;
                }

                // The diagnostic reply is stored as text, so it is re-encoded as UTF-8 bytes
                // because DiagnosisParse takes bytes.
                byteArray = Encoding.UTF8.GetBytes(_subString);
                DiagnosisCommandResponse dgResp = ProtocolParser.DiagnosisParse(byteArray);
                cliResponse = dgResp.ToString();
            }
            return true;
        }

        /// <summary>
        /// Opens and locks a session when none is open, otherwise calls Locker.Increase. After that
        /// point, a failed request or any exception calls Locker.Decrease. When StartSession fails,
        /// the method returns with nothing to undo. Results are written into res.Data.
        /// </summary>
        public static void RegisterMACAddress(NetworkInterface info, ref MDMControlResponse res)
        {
            try
            {
                if (!Locker.IsAlreadyOpen(info))
                {
                    if (StartSession(info))
                    {
                        Locker.Lock(info);
                    }
                    else
                        return;
                }
                else
                {
                    Locker.Increase(info);
                }
                
                byte[] cliCommand = ControlCommand.GetCommand(MdmCommand.RegisterMac);
                string response;

                if (!Request(info, MdmCommand.RegisterMac, cliCommand, out response))
                {
                    Locker.Decrease(info);
                    return;
                }

                ControlCommandResponse results = ProtocolParser.ControlParse(response);
                // BitConverter reads the length in the machine's byte order. A length of zero or
                // less leaves Data null; otherwise the whole data array is decoded as ASCII.
                int strLen = BitConverter.ToInt32(results.Header.length, 0);
                string responseMsg = (strLen <= 0 ? null : ASCIIEncoding.ASCII.GetString(results.Header.data));

                res.Data.Command = MdmCommand.RegisterMacResponse;
                res.Data.Data = responseMsg ;
            }
            catch (Exception)
            {
                Locker.Decrease(info);
                Logger.Log.DebugFormat("RegisterMACAddress is failed !!! , addr is {0}", info.IP);
            }
        }

        /// <summary>
        /// Locker handling matches RegisterMACAddress. The reply's fixed-IP indexes are
        /// de-duplicated into res.Data, and the device's own IP is toggled in info.FixIPList.
        /// </summary>
        public static void CheckMNTList(NetworkInterface info, ref MDMControlResponse res)
        {
            try
            {
                if (!Locker.IsAlreadyOpen(info))
                {
                    if (StartSession(info))
                    {
                        Locker.Lock(info);
                    }
                    else
                        return;
                }
                else
                {
                    Locker.Increase(info);
                }

                byte[] cliCommand = ControlCommand.GetCommand(MdmCommand.MNTList);
                string response = null;

                if (!Request(info, MdmCommand.MNTList, cliCommand, out response))
                {
                    Locker.Decrease(info);
                    return;
                }
                MNTCommandResponse results = ProtocolParser.MNTParse(response);
                res.Data.Command = MdmCommand.MNTListResponse;
                List<int> TempList = new List<int>();
                bool check;
                if (results.FixCount == 0)
                {
                    res.Data.FixCount = results.FixCount;
                    res.Data.FixIPList = TempList;
                }
                else
                {
                    // Only the first FixCount entries are read and duplicates are dropped in
                    // order; for example, FixIPList [3, 5, 3] with FixCount 3 gives TempList [3,
                    // 5].
                    for (int i = 0; i < results.FixCount; i++)
                    {
                        bool find = false;
                        foreach (int FixIPIndex in TempList)
                        {
                            if (results.FixIPList[i] == FixIPIndex)
                            {
                                find = true;
                                break;
                            }
                        }

                        if (find == false)
                        {
                            TempList.Add(results.FixIPList[i]);
                        }
                    }
                    check = false;
                    // Toggles the device's own IP in its FixIPList: any matching entries are
                    // removed, otherwise the IP is added.
                    if (info.FixIPList.Count > 0)
                    {
                        for(int i = 0; i < info.FixIPList.Count; i++)
                        {
                            if(info.FixIPList[i].Equals(info.IP))
                            {
                                // i-- keeps the index on the element that shifts into the removed
                                // slot. For example, with [ip, ip, x], removing index 0 sets i to
                                // -1, and the loop increment brings it back to 0 to check the
                                // second ip.
                                info.FixIPList.RemoveAt(i--);
                                check = true;
                            }    
                        }
                    }
                    if (!check)
                    {
                        info.FixIPList.Add(info.IP);
                    }
                }
                // The count reported is the de-duplicated one, not results.FixCount; in the zero
                // case this repeats the empty values set above.
                res.Data.FixCount = TempList.Count;
                res.Data.FixIPList = TempList;

            }
            catch (Exception)
            {
                Locker.Decrease(info);
                Logger.Log.DebugFormat("CheckMNTList is failed !!! , addr is {0}", info.IP);
            }
        }

        /// <summary>
        /// Goes straight to RequestControl whatever the command, unlike the string overload, which
        /// dispatches on the code.
        /// </summary>
        public static bool Request(NetworkInterface inf, byte[] cliCommand, out string cliResponse)
        {
            return RequestControl(inf, cliCommand, out cliResponse);
        }

        /// <summary>
        /// Control codes go to RequestControl and SendData goes to RequestSendData. Any other code
        /// sends nothing and returns true with a fixed response.
        /// </summary>
        public static bool Request(NetworkInterface inf, string cliCommandCode, byte[] cliCommand, out string cliResponse)
        {
            switch (cliCommandCode)
            {
                case MdmCommand.GetStatus:
                case MdmCommand.StartRC:
                case MdmCommand.StopRC:
                case MdmCommand.RegisterMac:
                case MdmCommand.MNTList:
                    {
                        if (RequestControl(inf, cliCommandCode, cliCommand, out cliResponse) == false)
                        {
                            return false;
                        }
                    }
                    break;
                case MdmCommand.SendData:
                    {
                        if (RequestSendData(inf, cliCommandCode, cliCommand, out cliResponse) == false)
                        {
                            return false;
                        }
                    }
                    break;
                default:
                    {
                        cliResponse = "101";
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sends the wake packet through RequestSocket, not through the server session, so recEvt
        /// is not waited on here. cliResponse starts as Succeed and is changed only on failure.
        /// </summary>
        public static bool WOLRequest(NetworkInterface inf, out string cliResponse)
        {
            byte[] btWolBuffer = ProtocolBuilder.BuildWOLPacket(inf);
            cliResponse = Json.WolResponse.Succeed;
            if (!RequestSocket.Request(inf, btWolBuffer, out _recDataStr))
            {
                cliResponse = Json.WolResponse.Failed;
                return false;
            }

            WOLCommandResponse results = ProtocolParser.WOLParse(_recDataStr);

            // Success is reported only when the parsed reply has a valid code.
            if (!results.PkValidHECode)
                cliResponse = Json.WolResponse.Failed;
            return results.PkValidHECode;
        }

        /// <summary>
        /// Returns null when RequestSocket cannot create the client. TcpClient timeouts are in
        /// milliseconds, so inf.TimeOut is taken as milliseconds.
        /// </summary>
        private static TcpClient CreateTimeOutTcpClient(NetworkInterface inf)
        {
            if (!RequestSocket.TryCreateTcpClient(inf, out _commandClient))
                return null;

            _commandClient.ReceiveTimeout = inf.TimeOut;
            _commandClient.SendTimeout = inf.TimeOut;

            return _commandClient;
        }

        /// <summary>
        /// Behaviour depends on the stored state. Disconnected sends StartRC directly. Standby only
        /// registers the connection, and a timeout is then reported as sendData. Any other state
        /// sends nothing. In every case success needs a reply through recEvt before _timeOut.
        /// </summary>
        public static bool StartSession(NetworkInterface inf)
        {
            // Drops a signal left from an earlier reply, so the wait below only succeeds on a
            // reply that arrives after this call.
            recEvt.Reset();
            bool isConnected = true;
            byte[] cliCommand = ControlCommand.GetCommand(MdmCommand.StartRC);
            ConnectionType ct = ConnectionType.control;

            if(StateMachine.GetStateInfo(inf) is Disconnected)
            {
                isConnected = RequestSocket.Request(inf, cliCommand, out _ccSubString);
            }
            else if(StateMachine.GetStateInfo(inf) is Standby)
            {
                StateMachine.AddConnectionInfo(inf);
                ct = ConnectionType.sendData;
            }

            if (!isConnected)
            {
                ct = ConnectionType.control;
                NotifyHandler.TimeOutHandling(inf, ct);
                return false;
            }

            StartTimer(inf);
            if (recEvt.WaitOne(_timeOut) == false)
            {
                NotifyHandler.TimeOutHandling(inf, ct);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as the Disconnected path of StartSession, but without consulting or updating
        /// StateMachine.
        /// </summary>
        public static bool InitStartSession(NetworkInterface inf)
        {
            recEvt.Reset();
            byte[] cliCommand = ControlCommand.GetCommand(MdmCommand.StartRC);
            if (RequestSocket.Request(inf, cliCommand, out _ccSubString) == false)
            {
                NotifyHandler.TimeOutHandling(inf, ConnectionType.control);
                return false;
            }

            StartTimer(inf);
            if (recEvt.WaitOne(_timeOut) == false)
            {
                NotifyHandler.TimeOutHandling(inf, ConnectionType.control);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does not wait for an async reply; the connection is removed as soon as the direct
        /// request succeeds.
        /// </summary>
        public static bool InitStopSession(NetworkInterface inf)
        {
            byte[] cliCommand = ControlCommand.GetCommand(MdmCommand.StopRC);
            if (RequestSocket.Request(inf, cliCommand, out _ccSubString) == false)
            {
                return false;
            }
            StateMachine.RemoveConnectionInfo(inf);
            return true;
        }
        /// <summary>
        /// Registers the MAC only when RegisterMac has no record for item, and saves the record
        /// after a successful request. Returns true when nothing needed doing.
        /// </summary>
        public static bool RecoverySession(NetworkInterface item)
        {
            if (!RegisterMac.CheckRegisterMac(item))
            {
                byte[] cliCommand = ControlCommand.GetCommand(MdmCommand.RegisterMac);
                string response;

                if (!Request(item, MdmCommand.RegisterMac, cliCommand, out response))
                {
                    return false;
                }

                ControlCommandResponse results = ProtocolParser.ControlParse(response);
                int strLen = BitConverter.ToInt32(results.Header.length, 0);
                string responseMsg = (strLen <= 0 ? null : ASCIIEncoding.ASCII.GetString(results.Header.data));
                RegisterMac.SaveRegisterMac(item);
            }
            return true;
        }

        /// <summary>
        /// The result of the direct StopRC request is ignored; success depends only on the async
        /// reply. On timeout the StateMachine entry is kept.
        /// </summary>
        public static bool StopSession(NetworkInterface inf)
        {
            recEvt.Reset();
            // a stopped session is not recovered
            _hServer.DeleteRecoveryList(inf);
            byte[] cliCommand = ControlCommand.GetCommand(MdmCommand.StopRC);
            RequestSocket.Request(inf, cliCommand, out _ccSubString);

            StartTimer(inf);
            if (recEvt.WaitOne(_timeOut) == false)
            {
                NotifyHandler.TimeOutHandling(inf, ConnectionType.control);
                return false;
            }

            StateMachine.RemoveConnectionInfo(inf);

            return true;
        }

        /// <summary>
        /// Does nothing when the state machine has no stored entry for inf. Called for every MNT
        /// reply, each time adding another entry.
        /// </summary>
        public static void AddRecoveryList(NetworkInterface inf)
        {
            NetworkInterface saveInfo = StateMachine.GetInfo(inf);

            if (saveInfo != null)
            {
                saveInfo.NoFixIPList.Add(inf.IP);
            }
        }

        public static void DelRecoveryList(NetworkInterface inf)
        {
            NetworkInterface saveInfo = StateMachine.GetInfo(inf);

            if (saveInfo != null)
            {
                saveInfo.NoFixIPList.Remove(inf.IP);
            }
        }

        /// <summary>
        /// Copies every NoFixIPList entry equal to inf's IP into FixIPList, so duplicates in
        /// NoFixIPList become duplicates there.
        /// </summary>
        public static void UpdateRecoveryList(NetworkInterface inf)
        {
            NetworkInterface saveInfo = StateMachine.GetInfo(inf);

            if (saveInfo != null)
            {
                foreach (var fIP in saveInfo.NoFixIPList)
                {
                    if (fIP.Equals(inf.IP))
                    {
                        saveInfo.FixIPList.Add(fIP);
                    }
                }
            }
        }

        public static void UpdateStatusInfo(NetworkInterface item)
        {
            // Runs even when no stored entry exists, so the wake-up reset always happens.
            item.ResetWakeUp();

            NetworkInterface besideInfo = StateMachine.GetInfo(item);

            // GetInfo gives null for a monitor with no saved entry; status is copied only when the
            // stored entry is not disconnected.
            if (besideInfo != null && besideInfo.IP.Equals(item.IP))
            {
                if (besideInfo.Status != Enum.State.Disconnected)
                {
                    item.Status = besideInfo.Status;
                }
            }
        }
    }
}
