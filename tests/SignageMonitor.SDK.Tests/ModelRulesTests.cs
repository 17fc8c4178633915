/*
 * Checks rules that need no live monitor: how model names are sorted into webOS generations and
 * platform families, and the text forms of the interfaces. It also checks the log output, the
 * round trip between ProtocolBuilder and ProtocolParser, and the layout of the wake-on-LAN packet.
 * The class is outside the "monitors" collection, but the assembly-wide switch still runs it one
 * test at a time. The logger test reads the log file that log4net writes next to the SDK assembly.
 */
using System.IO;
using System.Linq;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.LogManager;
using SELSALIO.SignageMonitor.SDK.Core.NetworkManager;
using Xunit;

namespace SignageMonitor.SDK.Tests
{
    public class ModelRulesTests
    {
        [Fact]
        public void WebOSModelIsTheFifthPlatformDigit()
        {
            MDMControlRequest request = new MDMControlRequest();
            // The cases pin the rule: "ABCD5X" counts as webOS 2.0 but "5BCD5X" does not, although
            // both have 5 as the fifth character. iswebOSModel accepts a 2.0 name, and it returns
            // false for null instead of throwing.
            Assert.True(request.iswebOS20Model("ABCD5X"));
            Assert.False(request.iswebOS20Model("5BCD5X"));
            Assert.True(request.iswebOS30Model("ABCD500"));
            Assert.False(request.iswebOS30Model("ABCD5X"));
            Assert.True(request.iswebOSModel("ABCD5X"));
            Assert.False(request.iswebOSModel("ABCDE"));
            Assert.False(request.iswebOSModel(null));
        }

        [Fact]
        public void PlatformListsEachFamilyWithItsFirmwarePattern()
        {
            Platform platform = new Platform();
            platform.InitPlatform();
            string[] families = platform.Gp2Models.Concat(platform.Gp4Models).Concat(platform.L14Models).Concat(platform.L15Models)
                .Concat(platform.M14Models).Concat(platform.H13Models).Concat(platform.Lm15uModels).ToArray();
            // Each family name with "_XXCOMXX_XX.XX.XX" appended must match FW_Support_ver1
            // exactly, ignoring order. A family missing from either side, or listed twice, fails
            // the test.
            Assert.Equal(families.Select(f => f + "_XXCOMXX_XX.XX.XX").OrderBy(p => p), platform.FW_Support_ver1.OrderBy(p => p));
        }

        [Fact]
        public void InterfacesDescribeThemselves()
        {
            // The serial form lists the port and set ID, lines separated by "\n", and leaves out
            // the baud rate.
            Assert.Equal("TYPE=RS232\nPORT=/dev/ttyS0\nSetID=3", new SerialInterface { COMPortName = "/dev/ttyS0", SetID = 3, COMPortBaudRate = 9600 }.ToString());
            NetworkInterface inf = new NetworkInterface { IPAddress = "127.0.0.2", DataPort = 1, ControlPort = 2, ConnectionType = "NETWORK" };
            Assert.Equal("TYPE=NETWORK\nIP=127.0.0.2\nPort1=1\nPort2=2", inf.ToString());
            // The type check is case-sensitive. "network" is not treated as network, so the text
            // switches to the RS232 form, and PORT then shows 2, the ControlPort value.
            inf.ConnectionType = "network";
            Assert.Equal("TYPE=RS232\nPORT=2", inf.ToString());
        }

        [Fact]
        public void LoggerWritesEveryFormThroughLog4net()
        {
            // Braces in a message are not taken as format placeholders, whether or not arguments
            // are passed.
            Logger.Instance.Debug("debug line {not a format}");
            Logger.Log.Info("info line");
            // The argument is appended after a space rather than put in place of {0}: "failed {0}
            // {" with "Request{1}" is logged as "failed {0} { Request{1}", and the domain appears
            // in brackets.
            Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, "failed {0} {", new object[] { "Request{1}" });

            string path = Path.Combine(Path.GetDirectoryName(typeof(Logger).Assembly.Location), "logs", "SignageMonitorSDK.log");
            string log;
            // FileShare.ReadWrite lets the file be opened while the logger still holds it open for
            // writing; without it the open could fail with a sharing error.
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                log = reader.ReadToEnd();
            Assert.Contains("DEBUG debug line {not a format}", log);
            Assert.Contains("INFO  info line", log);
            Assert.Contains("ERROR [MODEL_DRIVER] failed {0} { Request{1}", log);
        }

        [Fact]
        public void FrameFromTheBuilderIsReadBackByTheParser()
        {
            // The payload "CZ 1 OK 1.0 é" has 13 characters but 14 UTF-8 bytes, because é takes
            // two. The header length asserted below is therefore 13 + 1.
            byte[] frame = ProtocolBuilder.BuildPacket(PacketType.RC, System.Tuple.Create(0, System.Net.IPAddress.Loopback, 9761, System.Text.Encoding.UTF8.GetBytes("CZ 1 OK 1.0 é")));
            // Latin-1 maps each byte to one character, so the frame passes through a string
            // unchanged, and the parser recovers the UTF-8 payload from it.
            string text = System.Text.Encoding.Latin1.GetString(frame);
            ControlCommandResponse response = ProtocolParser.ControlParse(text);
            Assert.Equal(13 + 1, System.BitConverter.ToInt32(response.Header.length, 0));
            Assert.Equal("CZ 1 OK 1.0 é", response.Payload);
            Assert.Equal(text, response.ToString());
            // DiagnosisParse takes UTF-8 bytes of the same text and must rebuild the identical
            // frame, so both parsers agree on the layout.
            Assert.Equal(text, ProtocolParser.DiagnosisParse(System.Text.Encoding.UTF8.GetBytes(response.ToString())).ToString());

            MNTCommandResponse list = ProtocolParser.MNTParse(System.Text.Encoding.Latin1.GetString(ProtocolBuilder.BuildFrame(PacketType.MNT, System.Text.Encoding.UTF8.GetBytes("3,1,3"))));
            // The body "3,1,3" gives a FixCount of 3 and a list holding all three numbers,
            // including the first 3.
            Assert.Equal(3, list.FixCount);
            Assert.Equal(new[] { 3, 1, 3 }, list.FixIPList);
            Assert.IsType<MNTCommandResponse>(ProtocolParser.Parse(list.ToString()));

            // Dropping one character leaves fewer bytes than the header's length field claims, and
            // the parser throws FormatException rather than returning a short payload.
            Assert.Throws<System.FormatException>(() => ProtocolParser.ControlParse(text.Substring(0, text.Length - 1)));
        }

        [Fact]
        public void MagicPacketRepeatsTheMacSixteenTimes()
        {
            // A magic packet is six 0xFF bytes followed by sixteen copies of the 6-byte MAC: 6 +
            // 16 × 6 = 102 bytes. The last copy starts at byte 96.
            byte[] packet = ProtocolBuilder.BuildWOLPacket(new NetworkInterface { MACAddress = "AA:BB:CC:DD:EE:02" });
            Assert.Equal(102, packet.Length);
            Assert.All(packet.Take(6), b => Assert.Equal(0xFF, b));
            Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0x02 }, packet.Skip(96));
        }
    }
}
