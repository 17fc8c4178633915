// Stand-in for a signage monitor, which is a device: it plays one monitor's side of the SDK's
// protocol (direct TCP requests, the control session to the SDK's server, the UDP search and
// RS232 lines) from the settings it was started with and what it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MonitorStandIn
{
    public class StandInMonitor
    {
        // frame: type byte, payload length (4 bytes, little-endian), payload
        const byte RC = 1, DG = 2, MNT = 3, WOL = 4, TF = 5;

        public readonly IPAddress IP;
        public readonly string MAC, Model, Version;
        public readonly List<int> FixIPs;
        public int SetID = 1, Port = 9761, SearchPort = 9762, ServerPort = 9763;
        public bool Awake;                                           // set by a magic packet with its own MAC
        public readonly HashSet<IPAddress> Registered = new HashSet<IPAddress>();   // who registered the MAC
        public readonly List<string> Received = new List<string>();  // commands as they came

        TcpListener listener;
        UdpClient udp;
        TcpClient session;
        SerialPort serial;
        readonly object sessionLock = new object();

        public StandInMonitor(string ip, string mac, string model, string version, IEnumerable<int> fixIPs)
        {
            IP = IPAddress.Parse(ip);
            MAC = mac;
            Model = model;
            Version = version;
            FixIPs = fixIPs.ToList();
        }

        public bool HasSession { get { lock (sessionLock) return session != null; } }

        public void Start()
        {
            listener = new TcpListener(IP, Port);
            listener.Start();
            udp = new UdpClient(new IPEndPoint(IP, SearchPort));
            Run(AcceptLoop);
            Run(SearchLoop);
        }

        public void Stop()
        {
            listener?.Stop();
            udp?.Close();
            DropSession();
            if (serial != null)
                serial.Close();
        }

        // the connection ends without a StopRC, as when the network fails
        public void DropSession()
        {
            lock (sessionLock)
            {
                if (session != null)
                    session.Close();
                session = null;
            }
        }

        public void ServeSerial(string device)
        {
            serial = new SerialPort(device) { NewLine = "\r", ReadTimeout = SerialPort.InfiniteTimeout };
            serial.Open();
            Run(() =>
            {
                while (true)
                    serial.Write(Answer(serial.ReadLine(), null) + "\r");
            });
        }

        static void Run(Action loop)
        {
            new Thread(() => { try { loop(); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Run(() => { using (client) Direct(client); });
            }
        }

        void SearchLoop()
        {
            while (true)
            {
                IPEndPoint from = null;
                string keyword = Encoding.UTF8.GetString(udp.Receive(ref from));
                if (Model.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    byte[] answer = Encoding.UTF8.GetBytes(IP + " " + MAC + " " + Model);
                    udp.Send(answer, answer.Length, from);
                }
            }
        }

        // one frame in, one frame back; StartRC and StopRC also act on the session
        void Direct(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            byte[] payload = ReadFrame(stream, out byte type);
            if (payload == null)
                return;
            byte[] mac = PhysicalAddress.Parse(MAC).GetAddressBytes();
            if (payload.Length >= 102 && payload.Take(6).All(b => b == 0xFF))
            {
                bool own = Enumerable.Range(0, 16).All(i => payload.Skip(6 + 6 * i).Take(6).SequenceEqual(mac));
                Awake |= own;
                WriteFrame(stream, WOL, own ? "OK" : "NG");
                return;
            }
            string command = Encoding.UTF8.GetString(payload);
            IPAddress peer = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
            WriteFrame(stream, RC, Answer(command, peer));
            if (command == "SRC")
            {
                OpenSession(peer);
                SendOnSession(RC, Answer(command, peer));
                SendOnSession(MNT, string.Join(",", FixIPs));
            }
            else if (command == "PRC")
            {
                SendOnSession(RC, Answer(command, peer));
                DropSession();
            }
        }

        void OpenSession(IPAddress server)
        {
            lock (sessionLock)
            {
                if (session != null)
                    return;
                session = new TcpClient(new IPEndPoint(IP, 0));
                session.Connect(server, ServerPort);
                TcpClient mine = session;
                Run(() => SessionLoop(mine, server));
            }
        }

        void SendOnSession(byte type, string payload)
        {
            lock (sessionLock)
                if (session != null)
                    WriteFrame(session.GetStream(), type, payload);
        }

        void SessionLoop(TcpClient mine, IPAddress server)
        {
            NetworkStream stream = mine.GetStream();
            byte[] payload;
            while ((payload = ReadFrame(stream, out byte type)) != null)
            {
                string command = Encoding.UTF8.GetString(payload);
                if (type == DG)
                    SendOnSession(DG, Record(command).Substring(0, 3) + " OK " + Model + " " + Version + " " + (Awake ? "awake" : "standby"));
                else if (command.StartsWith("FT"))
                    SendOnSession(TF, Record(command).Substring(0, 3) + "\n\u0002\n@:" + command.Substring(3).Trim());
                else
                    SendOnSession(RC, Answer(command, server));
                if (command == "SRC")
                    SendOnSession(MNT, string.Join(",", FixIPs));
                if (command == "PRC")
                    DropSession();
            }
            lock (sessionLock)
                if (session == mine)
                    session = null;
        }

        string Record(string command)
        {
            lock (Received) Received.Add(command);
            return command;
        }

        // the answer to a control command (CLI commands such as "CZ 1" come on RS232 as well)
        string Answer(string command, IPAddress peer)
        {
            Record(command);
            string[] words = command.Trim().Split(' ');
            switch (words[0])
            {
                case "SRC":
                case "PRC":
                    return words[0] + " OK";
                case "GST":
                    return "GST OK " + (Awake ? "awake" : "standby");
                case "RMA":
                    lock (Registered) Registered.Add(peer);
                    return "RMA OK " + MAC;
                case "MNT":
                    return string.Join(",", FixIPs);
                case "CZ":
                    if (words.Length > 1 && (words[1] == "0" || words[1] == SetID.ToString()))
                        return "CZ " + words[1] + " OK " + Version;
                    return command.Trim() + " NG";
                default:
                    return command.Trim() + " NG";
            }
        }

        static byte[] ReadFrame(Stream stream, out byte type)
        {
            byte[] header = new byte[5];
            type = 0;
            try
            {
                stream.ReadExactly(header);
                type = header[0];
                byte[] payload = new byte[BitConverter.ToInt32(header, 1)];
                stream.ReadExactly(payload);
                return payload;
            }
            catch (Exception)
            {
                return null;
            }
        }

        static void WriteFrame(Stream stream, byte type, string payload)
        {
            byte[] data = Encoding.UTF8.GetBytes(payload);
            stream.Write(new[] { type }.Concat(BitConverter.GetBytes(data.Length)).Concat(data).ToArray());
        }
    }
}
