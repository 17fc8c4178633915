using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;

namespace SELSALIO.SignageMonitor.SDK.Core.NetworkManager
{
    /// <summary>
    /// First byte of a frame: what the payload is.
    /// </summary>
    public enum PacketType : byte
    {
        RC = 1,     // remote control command and its answer
        DG = 2,     // diagnosis data
        MNT = 3,    // fixed-IP list that a monitor reports by itself
        WOL = 4,    // answer to a wake-on-LAN packet
        TF = 5      // file transfer
    }

    /// <summary>
    /// A frame as it travels: packet type, payload length (4 bytes, little-endian) and payload.
    /// </summary>
    public class PacketHeader
    {
        public PacketType type;
        public byte[] length;
        public byte[] data;
    }

    /// <summary>
    /// A parsed frame. ToString gives the frame text (one character a byte) that the parser reads back.
    /// </summary>
    public class CommandResponse
    {
        public PacketHeader Header;

        public string Payload
        {
            get { return Encoding.UTF8.GetString(Header.data); }
        }

        internal virtual void Fill(string payload)
        {
        }

        public override string ToString()
        {
            return Encoding.Latin1.GetString(ProtocolBuilder.BuildFrame(Header.type, Header.data));
        }
    }

    public class ControlCommandResponse : CommandResponse
    {
    }

    public class DiagnosisCommandResponse : CommandResponse
    {
    }

    /// <summary>
    /// Payload: the fixed-IP entries, separated by commas.
    /// </summary>
    public class MNTCommandResponse : CommandResponse
    {
        public NetworkInterface inf;    // the monitor that sent it
        public int FixCount;
        public List<int> FixIPList;

        internal override void Fill(string payload)
        {
            FixIPList = payload.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            FixCount = FixIPList.Count;
        }
    }

    /// <summary>
    /// Payload: OK when the monitor took the magic packet as its own, else NG.
    /// </summary>
    public class WOLCommandResponse : CommandResponse
    {
        public bool PkValidHECode;

        internal override void Fill(string payload)
        {
            PkValidHECode = payload == "OK";
        }
    }

    /// <summary>
    /// Payload: the file-transfer command, then its data after the start mark.
    /// </summary>
    public class TFCommandResponse : CommandResponse
    {
        public string Command;

        internal override void Fill(string payload)
        {
            Command = payload.Split('\n')[0];
        }
    }

    public static class ProtocolBuilder
    {
        public static byte[] BuildFrame(PacketType type, byte[] payload)
        {
            payload = payload ?? new byte[0];
            return new[] { (byte)type }.Concat(BitConverter.GetBytes(payload.Length)).Concat(payload).ToArray();
        }

        /// <summary>
        /// param: result of the option check, monitor address, monitor port, command.
        /// </summary>
        public static byte[] BuildPacket(PacketType type, Tuple<int, IPAddress, int, byte[]> param)
        {
            return BuildFrame(type, param.Item4);
        }

        /// <summary>
        /// Magic packet: six 0xFF bytes, then the monitor's MAC sixteen times.
        /// </summary>
        public static byte[] BuildWOLPacket(NetworkInterface inf)
        {
            byte[] mac = System.Net.NetworkInformation.PhysicalAddress.Parse(inf.MACAddress).GetAddressBytes();
            return Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(b => b)).ToArray();
        }
    }

    public static class ProtocolParser
    {
        /// <summary>
        /// Reads a frame into the response class of its packet type.
        /// </summary>
        public static CommandResponse Parse(string text)
        {
            switch ((PacketType)text[0])
            {
                case PacketType.DG: return Read<DiagnosisCommandResponse>(text);
                case PacketType.MNT: return Read<MNTCommandResponse>(text);
                case PacketType.WOL: return Read<WOLCommandResponse>(text);
                case PacketType.TF: return Read<TFCommandResponse>(text);
                default: return Read<ControlCommandResponse>(text);
            }
        }

        public static ControlCommandResponse ControlParse(string text)
        {
            return Read<ControlCommandResponse>(text);
        }

        public static DiagnosisCommandResponse DiagnosisParse(byte[] text)
        {
            return Read<DiagnosisCommandResponse>(Encoding.UTF8.GetString(text));
        }

        public static MNTCommandResponse MNTParse(string text)
        {
            return Read<MNTCommandResponse>(text);
        }

        public static WOLCommandResponse WOLParse(string text)
        {
            return Read<WOLCommandResponse>(text);
        }

        private static T Read<T>(string text) where T : CommandResponse, new()
        {
            byte[] frame = Encoding.Latin1.GetBytes(text);
            int length = BitConverter.ToInt32(frame, 1);
            if (length < 0 || frame.Length < 5 + length)
                throw new FormatException("Incomplete frame");
            T response = new T();
            response.Header = new PacketHeader { type = (PacketType)frame[0], length = frame.Skip(1).Take(4).ToArray(), data = frame.Skip(5).Take(length).ToArray() };
            response.Fill(response.Payload);
            return response;
        }
    }

    /// <summary>
    /// Three-character codes of the monitor's control commands.
    /// </summary>
    public static class MdmCommand
    {
        public const string GetStatus = "GST";
        public const string StartRC = "SRC";
        public const string StopRC = "PRC";
        public const string RegisterMac = "RMA";
        public const string MNTList = "MNT";
        public const string SendData = "SDT";
        public const string RegisterMacResponse = "RMR";
        public const string MNTListResponse = "MNR";
    }

    public static class ControlCommand
    {
        private static readonly string[] codes = { MdmCommand.GetStatus, MdmCommand.StartRC, MdmCommand.StopRC, MdmCommand.RegisterMac, MdmCommand.MNTList, MdmCommand.SendData };

        /// <summary>
        /// The bytes of a command, or null for a code that is no control command.
        /// </summary>
        public static byte[] GetCommand(string code)
        {
            return codes.Contains(code) ? Encoding.ASCII.GetBytes(code) : null;
        }
    }

    public static class TransFileCommand
    {
        public const byte TransStartMark = 0x02;
        public const string StartMark = "@";
        public const string SeperateMark = ":";

        private static readonly Dictionary<string, string> commands = new Dictionary<string, string> { { "Start", "FTS" }, { "Transfer", "FTT" }, { "Cancel", "FTC" } };

        public static string GetCommand(string name)
        {
            return commands[name];
        }
    }
}
