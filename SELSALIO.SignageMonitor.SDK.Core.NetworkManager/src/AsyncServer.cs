using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using Enum = SELSALIO.SignageMonitor.SDK.Core.CommonObject.Enum;
using SELSALIO.SignageMonitor.SDK.Core.LogManager;

namespace SELSALIO.SignageMonitor.SDK.Core.NetworkManager
{
    // keep-alive settings passed to the socket IOControl call
    [StructLayout(LayoutKind.Explicit)]
    internal unsafe struct TcpKeepAlive
    {
        /// <summary>
        /// The fixed byte array overlays the three uint fields at offset 0, so the 12 bytes can be
        /// passed as the IOControl input buffer while the fields are set by name.
        /// </summary>
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public fixed byte Byte[12];

        /// <summary>
        /// Nonzero turns keep-alive on; zero turns it off. Occupies bytes 0 to 3 of the buffer.
        /// </summary>
        [FieldOffset(0)]
        public uint On_Off;

        /// <summary>
        /// Idle time before the first probe, in milliseconds as the socket keep-alive control
        /// expects; bytes 4 to 7.
        /// </summary>
        [FieldOffset(4)]
        public uint KeepaLiveTime;

        /// <summary>
        /// Gap between unanswered probes, in milliseconds; bytes 8 to 11, which ends the 12-byte
        /// buffer.
        /// </summary>
        [FieldOffset(8)]
        public uint KeepaLiveInterval;
    }

    /// <summary>
    /// Accepts display connections on one listening socket and keeps per-connection
    /// SocketAsyncEventArgs drawn from a shared pool and buffer block.
    /// </summary>
    public class AsyncServer
    {
        private int m_numConnections;		// the maximum number of connections the sample is designed to handle simultaneously, 동시에 접속 가능한 클라이언트 수
        private int m_receiveBufferSize;	// buffer size to use for each socket I/O operation, 소켓을 통해 시그니지까지 전달되는 메시지의 배퍼 사이즈
        /// <summary>
        /// Two buffers per connection, one for receive and one for send, so the buffer block is
        /// sized as connections times buffer size times this value.
        /// </summary>
        const int opsToPreAlloc = 2;        // read, write
        // (doesn't include things like accept)
        BufferManager m_bufferManager;  // represents a large reusable set of buffers for all socket operations
        Socket listenSocket;            // the socket used to listen for incoming connection requests // 로컬아이피로 들어오는 접속을 허용하는 리슨 소켓
       
        SocketAsyncEventArgsPool m_readWritePool;   // pool of reusable SocketAsyncEventArgs objects for write, read and accept socket operations

        int m_numConnectedSockets;      // the total number of clients connected to the server, 현재까지 연결할 수 있는 클라이언트의 수
        /// <summary>
        /// Bounds concurrent accepted clients; each accept waits on it, so a release must happen
        /// for every closed client or accepts stall once the count is used up.
        /// </summary>
        Semaphore m_maxNumberAcceptedClients;   // 동시에 가능한 클라이언트의 최대수, 이벤트가 깨어나는 횟수 제한

        /// <summary>
        /// Auto-Recovery
        /// </summary>
        public AutoRecoverySession arSession;
        Thread arSessionThread;
         
        /// <summary>
        /// Static, so every server instance in the process shares this one lock over the connection
        /// lists.
        /// </summary>
        static ReaderWriterLock _rwLock = new ReaderWriterLock();   // 연결리스트 공유시 lock 사용

        public event EventHandler<ReceiveEventArgs> ReceiveEvent;
        public event EventHandler<ReceiveEventArgs> DiagnosisEvent;
        public event EventHandler<ReceiveEventArgs> FileTransferEvent;

        /// <summary>
        /// Connection list shared across I/O completion threads; reads and writes go through the
        /// reader-writer lock.
        /// </summary>
        List<SocketAsyncEventArgs> _mList;       // MNT 생성된 Args 리스트
        
        // for Auto-Recoveryy
        List<NetworkInterface> _recoveryList;    // 초기 조사 목록 vs 변경 사항 확인 및 체크(for infobranch & playbranch)

        // monitor sessions by monitor address
        internal Dictionary<NetworkInterface, AsyncUserToken> ClientSessions { get; private set; }

        private class AddressComparer : IEqualityComparer<NetworkInterface>
        {
            public bool Equals(NetworkInterface x, NetworkInterface y) { return x.IPAddress == y.IPAddress; }
            public int GetHashCode(NetworkInterface inf) { return (inf.IPAddress ?? "").GetHashCode(); }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public AsyncServer()
        {            
            _mList = new List<SocketAsyncEventArgs>();
            _recoveryList = new List<NetworkInterface>();
            ClientSessions = new Dictionary<NetworkInterface, AsyncUserToken>(new AddressComparer());
        }

        // Windows takes the TcpKeepAlive buffer through IOControl; elsewhere the same times are socket options
        public int SetKeepAliveValue(Socket Socket, bool On_Off, uint KeepaLiveTime, uint KeepaLiveInterval)
        {
            if (OperatingSystem.IsWindows())
            {
                TcpKeepAlive keepAlive = new TcpKeepAlive { On_Off = On_Off ? 1u : 0u, KeepaLiveTime = KeepaLiveTime, KeepaLiveInterval = KeepaLiveInterval };
                byte[] buffer = new byte[12];
                unsafe
                {
                    for (int i = 0; i < buffer.Length; i++)
                        buffer[i] = keepAlive.Byte[i];
                }
                return Socket.IOControl(IOControlCode.KeepAliveValues, buffer, null);
            }
            Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, On_Off);
            Socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveTime, (int)Math.Max(1, KeepaLiveTime / 1000));
            Socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveInterval, (int)Math.Max(1, KeepaLiveInterval / 1000));
            return 0;
        }

        /// <summary>
        /// Starts listening on SERVER_PORT_NUM for the monitors of the list; a running server takes them into its recovery list.
        /// </summary>
        public void RunServer(List<NetworkInterface> addrList)
        {
            if (m_readWritePool == null)
                Initialize(addrList, Constants.NUM_CONNECTIONS, Constants.RECEIVE_BUFF_SIZE);
            else
                addrList.ForEach(AddRecoveryList);
            if (listenSocket == null)
            {
                Start(new IPEndPoint(IPAddress.Any, Constants.SERVER_PORT_NUM));
                RecoveryThreadStart();
            }
        }

        /// <summary>
        /// Stops listening and ends every session; nothing is recovered afterwards.
        /// </summary>
        public void Close()
        {
            if (listenSocket != null)
            {
                listenSocket.Close();
                listenSocket = null;
            }
            ClearRecoveryList();
            GetMNTList().ForEach(CloseClientSocket);
        }

        public void Initialize(List<NetworkInterface> addrList, int numConnections, int receiveBufferSize)
        {
            m_numConnections = numConnections;
            m_receiveBufferSize = receiveBufferSize;
            m_bufferManager = new BufferManager(receiveBufferSize * numConnections * opsToPreAlloc, receiveBufferSize);
            m_readWritePool = new SocketAsyncEventArgsPool(numConnections);
            m_maxNumberAcceptedClients = new Semaphore(numConnections, numConnections);
            m_bufferManager.InitBuffer();
            for (int i = 0; i < numConnections; i++)
            {
                SocketAsyncEventArgs readWriteEventArg = new SocketAsyncEventArgs();
                readWriteEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(IO_Completed);
                m_bufferManager.SetBuffer(readWriteEventArg);
                m_readWritePool.Push(readWriteEventArg);
            }
            ClearRecoveryList();
            addrList.ForEach(AddRecoveryList);
        }

        // recovery: a lost monitor of the recovery list gets its session started again
        public void RecoveryThreadStart()
        {
            arSession = new AutoRecoverySession(this, _recoveryList);
            arSession._initRecoveryEvent += (sender, e) =>
            {
                if (NetworkHandler.InitStartSession(e.NetInterface))
                    NetworkHandler.RecoverySession(e.NetInterface);
            };
            arSessionThread = new Thread(arSession.DoWork);
            arSessionThread.IsBackground = true;
            arSessionThread.Start();
        }

        // This method is called whenever a receive or send opertion is completed on a socket 
        // 비동기 처리 완료 이벤트 핸들러 소켓에 대한 postback : 클라이언트와 cs 가 세션이 연결되었을때
        void IO_Completed(object sender, SocketAsyncEventArgs e)
        {
            switch (e.LastOperation)
            {
                case SocketAsyncOperation.Receive:
                    ProcessReceive(e);
                    break;
                case SocketAsyncOperation.Send:
                    ProcessSend(e);
                    break;
                default:
                    throw new ArgumentException("The last operation completed on the socket was not a receive or send");
            }
        }
         
        // Starts the server such that it is listening for 
        // incoming connection requests.    
        //
        // <param name="localEndPoint">The endpoint which the server will listening 
        // for connection requests on</param>
        public void Start(IPEndPoint localEndPoint)
        {
            // create the socket which listens for incoming connections
            listenSocket = new Socket(localEndPoint.AddressFamily, SocketType.Stream,
                ProtocolType.Tcp);
            // Unrestricted lets the listener accept connections from any network scope, not only
            // the local subnet. This setting does not apply to UDP sockets, and only Windows has it.
            if (OperatingSystem.IsWindows())
                listenSocket.SetIPProtectionLevel(IPProtectionLevel.Unrestricted);  // Udp에서는 동작안함 : 전송보호레벨(미지정, 평문, 암호화, 최대단계-기본값) 약한단계의 경우 속도가 빠르다
            // Bind must come before Listen; Listen on an unbound socket throws.
            listenSocket.Bind(localEndPoint);
            // start the server with a listen backlog of 100 connections
            listenSocket.Listen(100);	// chep, 대기 큐만 담당(관리자 호출시)

            // post accepts on the listening socket
            StartAccept(null);
        }


        // Begins an operation to accept a connection request from the client 
        ////
        // <param name="acceptEventArg">The context object to use when issuing 
        // the accept operation on the server's listening socket</param>
        public void StartAccept(SocketAsyncEventArgs acceptEventArg)
        {
            if (acceptEventArg == null)
            {
                // Created once on the first call, when null is passed, and then reused; the
                // handler is attached only here, so it is not added twice.
                acceptEventArg = new SocketAsyncEventArgs();
                acceptEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(AcceptEventArg_Completed);   // 서버소켓 리스너 전용
            }
            else
            {
                // The same args object is reused for every accept; AcceptSocket must be cleared
                // first, or AcceptAsync fails because it expects a null or unused socket.
                acceptEventArg.AcceptSocket = null; // free the memory(null mem 확인 후 새로 할당), we'll use this object again, SocketAsyncEventArgs object used in accept 
            }

            // Skipped while the semaphore has not been created, so accepts are then unbounded.
            // This wait blocks the calling thread, which can be an I/O completion thread when
            // StartAccept is re-posted from ProcessAccept.
            if (m_maxNumberAcceptedClients != null) m_maxNumberAcceptedClients.WaitOne();	// "1", 임계구역 진입
            // False means the accept finished synchronously and Completed will not fire, so the
            // result has to be processed here.
            bool willRaiseEvent = listenSocket.AcceptAsync(acceptEventArg);
            if (!willRaiseEvent)	// pending
            {
                // Handled inline on this thread; if many accepts complete synchronously in a row
                // through ProcessAccept re-posting, the call stack grows with each one.
                ProcessAccept(acceptEventArg);
            }
        }

        // This method is the callback method associated with Socket.AcceptAsync operations	// connected to listenSocket.
        // and is invoked when an accept operation is complete		                            // socket server 이므로 리스너가 초기에 있다
        //
        // 비동기 클라이언트 접속 허용 처리 완료 핸들러 : 서버소켓 리스너 전용
        private void AcceptEventArg_Completed(object sender, SocketAsyncEventArgs e)
        {
            ProcessAccept(e);
        }


        // A new connection was accepted by the server, check AcceptSocket property for null and if not, use for new connection.
        // Get the socket for the accepted client connection, 새 세션 생성 : 소켓 맥어드레스 존재 체크하고 존재하면 안받는다

        //  Every server application must be designed to handle multiple client connections.
        //  server application needs to receive each client connection as quickly as possible(raid mechanism).
        //  Quickly accept has potential for high performance, but it adds complexity to the server application.
        // 클라이언트의 연결요청을 수락한 후에 실행
        // 에이접트 처리 완료 핸들러 : 메시지콜백을 설정후 클라이언트의 요청을 처리
        //
        //<param name="e">Socket information for the accepted socket.</param> 
        private void ProcessAccept(SocketAsyncEventArgs e)
        {
            if (e.SocketError != SocketError.Success)
            {
                // the listener was closed
                m_maxNumberAcceptedClients.Release();
                return;
            }
            Socket client = e.AcceptSocket;
            Interlocked.Increment(ref m_numConnectedSockets);
            SocketAsyncEventArgs readEventArgs;
            lock (m_readWritePool) readEventArgs = m_readWritePool.Pop();
            AsyncUserToken token = new AsyncUserToken(client);
            readEventArgs.UserToken = token;
            readEventArgs.AcceptSocket = client;
            NetworkInterface inf = new NetworkInterface() { IPAddress = ((IPEndPoint)client.RemoteEndPoint).Address.ToString(), ConnectionType = "NETWORK" };

            // a monitor of the recovery list keeps its entry; a new one joins the list
            lock (_recoveryList)
            {
                if (checkRecoveryList(inf))
                    inf = _recoveryList.Find(n => n.IPAddress == inf.IPAddress);
                else
                    _recoveryList.Add(inf);
            }
            token.Interface = inf;

            _rwLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // a new session of the same monitor replaces the old one
                AsyncUserToken old;
                if (ClientSessions.TryGetValue(inf, out old))
                    old.Server.Close();
                ClientSessions[inf] = token;
                _mList.Add(readEventArgs);
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }

            SetKeepAliveValue(client, true, Constants.KEEP_ALIVE_TIME, Constants.KEEP_ALIVE_INTERVAL);
            ProcessRegisterForClientSocket(inf);
            try
            {
                if (!client.ReceiveAsync(readEventArgs))
                    ProcessReceive(readEventArgs);
            }
            catch (ObjectDisposedException)
            {
                RecycleClient(readEventArgs);
            }

            StartAccept(e);
        }

        /// <summary>
        /// for recovery session : Read list는 BitSpinLock 구조 사용
        /// net.tcp.listener.adapter; switch되어도 중복된 Mac을 새세션으로 생성하여 넘어온다지만 자동 감지되어 AWSM에 의해 전달된 것 체크
        /// </summary>
        /// <param name="inf"></param>
        /// <returns></returns>
        private bool checkRecoveryList(NetworkInterface inf)
        {
            return _recoveryList.Exists(n => n.IPAddress == inf.IPAddress);
        }


        // context SocketAsyncEventArgs 오브젝트의 이벤트가 완료되었다고 불렀을 때 콜백
        // This method is called whenever a receive or send operation is completed on a socket	// SocketAsyncEventArgs
        //
        // 데이터 송수신 처리 완료 핸들러 
        //
        // <param name="e">SocketAsyncEventArg associated with the completed receive operation</param>
        private void ProcessReceive(SocketAsyncEventArgs e)
        {
            AsyncUserToken token = (AsyncUserToken)e.UserToken;
            try
            {
                do
                {
                    if (e.BytesTransferred == 0 || e.SocketError != SocketError.Success)
                    {
                        RecycleClient(e);
                        return;
                    }
                    token.Pending.AddRange(new ArraySegment<byte>(e.Buffer, e.Offset, e.BytesTransferred));
                    // every whole frame received so far; the rest waits for the next receive
                    byte[] pending = token.Pending.ToArray();
                    int used = 0;
                    while (pending.Length - used >= 5 && pending.Length - used >= 5 + BitConverter.ToInt32(pending, used + 1))
                    {
                        int size = 5 + BitConverter.ToInt32(pending, used + 1);
                        ProcessFrame(token, Encoding.Latin1.GetString(pending, used, size));
                        used += size;
                    }
                    token.Pending.RemoveRange(0, used);
                } while (!token.Server.ReceiveAsync(e));
            }
            catch (ObjectDisposedException)
            {
                RecycleClient(e);
            }
        }

        private void ProcessFrame(AsyncUserToken token, string frame)
        {
            try
            {
                CommandResponse response = ProtocolParser.Parse(frame);
                if (response is MNTCommandResponse)
                    ((MNTCommandResponse)response).inf = token.Interface;
                IPEndPoint remote = (IPEndPoint)token.Server.RemoteEndPoint;
                ReceiveEventArgs args = new ReceiveEventArgs(frame, token.Interface.CommunicationVersion, token.PacketObjectOption) { Data = response, IP = remote.Address, Port = remote.Port, NetInterface = token.Interface };
                OnReceiveDataEvent(args);
                if (response is DiagnosisCommandResponse)
                    OnReceiveDiagnosisEvent(args);
                if (response is TFCommandResponse)
                    OnReceiveFileTransferEvent(args);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Received frame not handled", ex);
            }
        }

        // the session's receive has ended: its args go back to the pool
        private void RecycleClient(SocketAsyncEventArgs e)
        {
            CloseClientSocket(e);
            Interlocked.Decrement(ref m_numConnectedSockets);
            e.AcceptSocket = null;
            m_bufferManager.ResetBuffer(e);
            lock (m_readWritePool) m_readWritePool.Push(e);
            m_maxNumberAcceptedClients.Release();
        }

        /// <summary>
        /// for control command sending done
        /// </summary>
        /// <param name="e"></param>
        private void ProcessSend(SocketAsyncEventArgs e)
        {
            if (e.SocketError != SocketError.Success)
                ((AsyncUserToken)e.UserToken).Server.Close();
            e.Dispose();
        }

        // LINGER
        // 양방향 소켓을 닫을시 프로파티//close 요청을 보낸 후 남아 있는 데이터가 있으면 close 하지 않고 그 데이터를 보낸 후에 close
        // 또는 그 데이터를 보내지 못한 채로 timer interval 동안 남아 있을 때 어느쪽이 먼저냐에 따라 동작 달라짐
        // Disables a Socket to send and receive data, and closes the Socket.
        //
        // <param name="e">SocketAsyncEventArg associated with the completed send/receive operation</param>
        // 에러발생 또는 클라이언트와 연결이 끊어졌을때
        public void CloseClientSocket(SocketAsyncEventArgs e)
        {
            AsyncUserToken token = (AsyncUserToken)e.UserToken;
            _rwLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                _mList.Remove(e);
                AsyncUserToken current;
                if (ClientSessions.TryGetValue(token.Interface, out current) && current == token)
                    ClientSessions.Remove(token.Interface);
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
            try
            {
                token.Server.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            token.Server.Close();
        }

        private AsyncUserToken FindSession(NetworkInterface inf)
        {
            _rwLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                AsyncUserToken token;
                return ClientSessions.TryGetValue(inf, out token) ? token : null;
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }

        // MAC주소 기반으로 wdm 드라이버에 접속을 요청
        // read lock 사용, 스턴 발생시 즉시 알림
        public void ProcessRegisterForClientSocket(NetworkInterface clientInfo)
        {
            clientInfo.InitConnection = true;
            StateMachine.AddConnectionInfo(clientInfo);
        }

        // wdm 드라이버에 상태정보 갱신을 요청
        // write lock 사용, 스턴 발생시 즉시 알림
        public void UpdateStatusInfo(NetworkInterface inf)
        {
            inf.Status = FindSession(inf) != null ? Enum.State.Connected : Enum.State.Disconnected;
        }

        // 제어 메시지 송신
        public void ProcessSendData(NetworkInterface inf, byte[] data)
        {
            AsyncUserToken token = FindSession(inf);
            if (token == null)
                return;
            SocketAsyncEventArgs sendEventArgs = new SocketAsyncEventArgs();
            sendEventArgs.SetBuffer(data, 0, data.Length);
            sendEventArgs.UserToken = token;
            sendEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(IO_Completed);
            if (!token.Server.SendAsync(sendEventArgs))
                ProcessSend(sendEventArgs);
        }
        
        // 현재 MAC 변경이벤트를 전달하기 위해 .Dispose() or GC method  needed!
        // If don't care events, just free the SocketAsyncEvenrArgs object and RETURN
        public SocketAsyncEventArgs GetCurrentNetworkInfo(NetworkInterface req)
        {
            // Callers own the returned args and must dispose of it when they are done with it; null
            // when the monitor has no session.
            AsyncUserToken token = FindSession(req);
            if (token == null)
                return null;
            return new SocketAsyncEventArgs() { AcceptSocket = token.Server, UserToken = token };
        }


        // Receive 이벤트 전달 : 비동기 단일 스레드, 폴링
        // virtual functions (참조형태만 다를 뿐 실제로는 ms의 자동으로 상속, 에이전트 포인터 f-table에서 실행시간 동적 참조로 바인딩)
        protected virtual void OnReceiveDataEvent(ReceiveEventArgs e )
        {
            EventHandler<ReceiveEventArgs> handler = ReceiveEvent;
            if (handler != null)
                handler(this, e);
        }

        // Diagnosis 이벤트 전달 : 비동기 단일 스레드, 폴링
        // virtual functions (참조형태만 다를 뿐 실제로는 ms의 자동으로 상속, 에이전트 포인터 f-table에서 실행시간 동적 참조로 바인딩)
        protected virtual void OnReceiveDiagnosisEvent(ReceiveEventArgs e)
        {
            EventHandler<ReceiveEventArgs> handler = DiagnosisEvent;
            if (handler != null)
                handler(this, e);
        }

        // FileTransfer Event : 비동기 단일 스레드, 폴링
        // virtual functions (참조형태만 다를 뿐 실제로는 ms의 자동으로 상속, 에이전트 포인터 f-table에서 실행시간 동적 참조로 바인딩)
        protected virtual void OnReceiveFileTransferEvent(ReceiveEventArgs e)
        {
            EventHandler<ReceiveEventArgs> handler = FileTransferEvent;
            if (handler != null)
                handler(this, e);
        }

        // mnt SocketAsyncEventArgs 리스트를 참조 생성 : 인메모리 알고리즘 처리 (쓰기 필요시 read 수정)
        // the monitor's session takes info's MAC address; unsuccessful when it has no session
        public void AddMACAddress(NetworkInterface info, ref MDMControlResponse res)
        {
            AsyncUserToken token = FindSession(info);
            if (token != null)
                token.Interface.MACAddress = info.MACAddress;
            res.Successful = token != null;
        }

        public List<SocketAsyncEventArgs> GetMNTList()
        {   
            _rwLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                return new List<SocketAsyncEventArgs>(_mList);
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }

        // 네트워크 연결 소멸
        public void RemoveMNTItem(SocketAsyncEventArgs mnt)
        {
            CloseClientSocket(mnt);
        }

        // 자동 복구 프로세스 전용
        ///////////////////

        // 초기 연결 기록
        public List<NetworkInterface> GetRecoveryList()
        {
            lock (_recoveryList) return new List<NetworkInterface>(_recoveryList);
        }

        // the newest entry of an address replaces the older one
        public void AddRecoveryList(NetworkInterface inf)
        {
            lock (_recoveryList)
            {
                _recoveryList.RemoveAll(n => n.IPAddress == inf.IPAddress);
                _recoveryList.Add(inf);
            }
        }

        public void DeleteRecoveryList(NetworkInterface inf)
        {
            lock (_recoveryList) _recoveryList.RemoveAll(n => n.IPAddress == inf.IPAddress);
        }

        public void ClearRecoveryList()
        {
            lock (_recoveryList) _recoveryList.Clear();
        }

        // 자동 복구 전용
        // 네트워크 변경시 네트워크 정보 초기연결 기록 갱신
        public void UpdateRecoveryList(NetworkInterface inf)
        {
            lock (_recoveryList)
            {
                int index = _recoveryList.FindIndex(n => n.IPAddress == inf.IPAddress);
                if (index >= 0)
                    _recoveryList[index] = inf;
            }
        }

        // 수신 패킷 대행 오브젝트의 동작 옵션 설정
        public void SetPacketObjectOption(NetworkInterface inf, int option)
        {
            AsyncUserToken token = FindSession(inf);
            if (token != null)
                token.PacketObjectOption = option;
        }
       }

    // represents a large reusable set of buffers for all socket operations
    internal class BufferManager
    {
        /// <summary>
        /// Total bytes in the pool, equal to the number of buffers multiplied by the buffer size.
        /// </summary>
        private int _NumBytes;   // the total number of bytes controlled by the buffer pool
        /// <summary>
        /// One contiguous array that is sliced per socket operation rather than allocating a buffer
        /// for each one.
        /// </summary>
        byte[] _Buffer; // Data  (events 마다 IOCP 요청//폴링방식으로 버퍼 사이즈를 각각 한번씩만 소모)
        /// <summary>
        /// Offsets returned by freed args; these are reused before the current index moves forward.
        /// </summary>
        private Stack<int> _FreeIndexPool;
        /// <summary>
        /// Next unused offset in the pool; it only increases until the pool is exhausted.
        /// </summary>
        private int _CurrentIndex;  // for buffer name
        private int _BufferSize;    // TransferBuffer의 버퍼 크기와 동일

        public BufferManager(int totalBytes, int bufferSize)
        {
            _NumBytes = totalBytes;
            _CurrentIndex = 0;
            _BufferSize = bufferSize;
            _FreeIndexPool = new Stack<int>();
        }

        /// <summary>
        /// Buffer operating function , allocates buffer space used by the buffer pool, 배퍼 풀에 의해 사용되어지는 버퍼 영역 할당
        /// </summary>
        /// <returns></returns>
        public void InitBuffer()
        {
            _Buffer = new byte[_NumBytes];
        }

        /// <summary>
        /// Divide the buffer space equally,each SAEA object will have buffer space index offVet where can
        /// assign the buffer space to each SAEA object, 각 SAEA 오브젝트 당 지정된 버퍼 영역의 지표 값이 있다.
        /// (데이터 전송을 제어하는 각각의 QP 당 콘텍스트 핸들에 할당된다)
        /// </summary>
        public bool SetBuffer(SocketAsyncEventArgs args)
        {
            // False signals that no slice remained, meaning the free stack is empty and the
            // current index has reached the total byte count.
            if (_FreeIndexPool.Count > 0)
            {
                args.SetBuffer(_Buffer, _FreeIndexPool.Pop(), _BufferSize);
                return true;
            }
            if (_NumBytes - _BufferSize < _CurrentIndex)
                return false;
            args.SetBuffer(_Buffer, _CurrentIndex, _BufferSize);
            _CurrentIndex += _BufferSize;
            return true;
        }

        /// <summary>
        /// Removes the buffer from a SocketAsyncEventArg object. And frees buffer space used by the SocketAsyncEventArg
        /// object, 우선지정 버퍼 할당
        /// </summary>
        /// <param name="args"></param>
        public void FreeBuffer(SocketAsyncEventArgs args)
        {
            _FreeIndexPool.Push(args.Offset);
            args.SetBuffer(null, 0, 0);
        }

        // the args gets its whole slice back
        public void ResetBuffer(SocketAsyncEventArgs args)
        {
            args.SetBuffer(args.Offset, _BufferSize);
        }
    }
}
