/*
 * Checks the live network path between the SDK and the local monitors. It covers sessions held by
 * the server, requests whose replies come from the monitor, and refusal of a wrong set ID. It also
 * covers failure against an absent address within a bounded time, time-outs from a silent peer,
 * and reassembly of a frame that arrives in two writes. Every test runs inside Monitors.Serve, so
 * the server is started with the listed interfaces and stopped afterwards. Handlers added to
 * static events are removed once each test ends, so they cannot collect events from later tests.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.DriverManager;
using SELSALIO.SignageMonitor.SDK.Core.NetworkManager;
using SELSALIO.SignageMonitor.SDK.Driver.CommonDriver;
using Xunit;

namespace SignageMonitor.SDK.Tests
{
    [Collection("monitors")]
    public class NetworkTests
    {
        private readonly Monitors monitors;

        public NetworkTests(Monitors monitors)
        {
            this.monitors = monitors;
        }

        /// <summary>
        /// Disposes the object returned by GetCurrentNetworkInfo and reports only whether one was
        /// found, so repeated polling in Eventually holds on to nothing.
        /// </summary>
        private static bool HasSession(NetworkInterface inf)
        {
            SocketAsyncEventArgs session = NetworkHandler._hServer.GetCurrentNetworkInfo(inf);
            if (session != null)
                session.Dispose();
            return session != null;
        }

        private static MDMControlRequest VersionRequest(NetworkInterface inf, string model)
        {
            return new MDMControlRequest { NetworkInterface = inf, ModelName = model, controlParam1 = ControlParam1.SW, controlParam2 = ControlParam2.GET_SW_VERSION };
        }

        [Fact]
        public void ServerHoldsTheSessionsUntilStopped()
        {
            NetworkInterface first = Monitors.Interface(monitors.First);
            Monitors.Serve(() =>
            {
                // Serve connects both listed monitors before the body runs, so both ends must
                // already see a session and the MNT list holds exactly two.
                Assert.True(monitors.First.HasSession && monitors.Second.HasSession);
                Assert.True(HasSession(first));
                Assert.Equal(2, NetworkHandler._hServer.GetMNTList().Count);

                MDMControlRequest request = new MDMControlRequest { NetworkInterface = first };
                MDMControlResponse response = new MDMControlResponse();
                ModelDriver.StopSession(request, ref response);
                Assert.True(response.Successful);
                // StopSession closes the SDK's side and the monitor's side. StartSession
                // afterwards brings the session back before it returns, so no wait is needed.
                Assert.True(Monitors.Eventually(() => !HasSession(first)));
                Assert.False(monitors.First.HasSession);

                response = new MDMControlResponse();
                ModelDriver.StartSession(request, ref response);
                Assert.True(response.Successful);
                Assert.True(HasSession(first));
            }, first, Monitors.Interface(monitors.Second));
            // After Serve returns, Stop has emptied the MNT list and both monitors see their
            // sessions close.
            Assert.Empty(NetworkHandler._hServer.GetMNTList());
            Assert.True(Monitors.Eventually(() => !monitors.First.HasSession && !monitors.Second.HasSession));
        }

        [Fact]
        public void SoftwareVersionIsEachMonitorsOwn()
        {
            NetworkInterface first = Monitors.Interface(monitors.First), second = Monitors.Interface(monitors.Second);
            Monitors.Serve(() =>
            {
                MDMControlResponse response = new MDMControlResponse();
                ModelDriverManager.Instance.Request(VersionRequest(first, "GP4_FHD_32"), ref response);
                Assert.True(response.Successful);
                // Each monitor answers with its own version: 03.01.05 for the first and 04.00.01
                // for the second.
                Assert.Equal("03.01.05", response.Value);

                response = new MDMControlResponse();
                ModelDriverManager.Instance.Request(VersionRequest(second, "GP4_UHD_43"), ref response);
                Assert.Equal("04.00.01", response.Value);

                // a set ID that is not the monitor's is refused
                MDMControlRequest refused = VersionRequest(first, "GP4_FHD_32");
                refused.SetID = 7;
                response = new MDMControlResponse();
                ModelDriverManager.Instance.Request(refused, ref response);
                Assert.False(response.Successful);
                // A set ID of 7 makes the request fail and leaves the monitor's refusal text "CZ 7
                // NG" in CLI.
                Assert.Equal("CZ 7 NG", response.CLI);
            }, first, second);
        }

        [Fact]
        public void CommandsGetTheMonitorsAnswers()
        {
            NetworkInterface first = Monitors.Interface(monitors.First), second = Monitors.Interface(monitors.Second);
            Monitors.Serve(() =>
            {
                string response;
                Assert.True(NetworkHandler.Request(first, MdmCommand.GetStatus, null, out response));
                // The reply depends on Awake, which the wake-on-LAN test may already have set, so
                // both answers are accepted.
                Assert.Equal("GST OK " + (monitors.First.Awake ? "awake" : "standby"), ProtocolParser.ControlParse(response).Payload);

                Assert.True(NetworkHandler.Request(first, MdmCommand.SendData, Encoding.UTF8.GetBytes("SDT status"), out response));
                // SendData comes back as a diagnosis frame, parsed from UTF-8 bytes, and its
                // payload starts with the monitor's model and version.
                Assert.StartsWith("SDT OK GP4_FHD_32 03.01.05", ProtocolParser.DiagnosisParse(Encoding.UTF8.GetBytes(response)).Payload);

                Assert.True(NetworkHandler.Request(first, "XYZ", null, out response));
                // An unknown command still returns true, with "101" as the response, and is never
                // sent to the monitor.
                Assert.Equal("101", response);
                Assert.DoesNotContain("XYZ", monitors.First.Received);

                // a file-transfer reply comes back as its own response
                List<TFCommandResponse> transfers = new List<TFCommandResponse>();
                System.EventHandler<ReceiveEventArgs> heard = (sender, e) => transfers.Add(e.Data as TFCommandResponse);
                NetworkHandler.FileTranceferEvent += heard;
                try
                {
                    // The transfer reply comes back to the caller and is also raised once through
                    // FileTranceferEvent as a TFCommandResponse with command FTS.
                    Assert.True(NetworkHandler.Request(first, Encoding.UTF8.GetBytes(TransFileCommand.GetCommand("Start") + " report.txt"), out response));
                    Assert.StartsWith("FTS", ProtocolParser.ControlParse(response).Payload);
                    Assert.True(Monitors.Eventually(() => transfers.Count > 0));
                }
                finally
                {
                    NetworkHandler.FileTranceferEvent -= heard;
                }
                Assert.Equal("FTS", Assert.Single(transfers).Command);

                // StopRC sent on the session ends it, and only it
                Assert.True(NetworkHandler.Request(first, MdmCommand.StopRC, null, out response));
                Assert.True(Monitors.Eventually(() => !monitors.First.HasSession));
                // After StopRC, waiting twice the connection time-out gives recovery a chance to
                // reconnect. The first monitor must stay disconnected while the second keeps its
                // session.
                System.Threading.Thread.Sleep(2 * Constants.CONNECTION_TIMEOUT);
                Assert.False(monitors.First.HasSession);
                Assert.True(monitors.Second.HasSession && HasSession(second));
            }, first, second);
        }

        [Fact]
        public void MonitorThatIsNotThereFailsWithoutHanging()
        {
            NetworkInterface absent = Monitors.Interface("127.0.0.9");
            Stopwatch watch = Stopwatch.StartNew();
            Monitors.Serve(() =>
            {
                // No monitor listens on 127.0.0.9. StartSession and Request must both fail, and
                // the Request leaves Value null, all within 5 seconds.
                Assert.False(NetworkHandler.StartSession(absent));
                MDMControlResponse response = new MDMControlResponse();
                ModelDriverManager.Instance.Request(VersionRequest(absent, "GP4_FHD_32"), ref response);
                Assert.False(response.Successful);
                Assert.Null(response.Value);
                Assert.True(watch.ElapsedMilliseconds < 5000);
            }, absent);
        }

        [Fact]
        public void SilentPeerTimesOutAndASplitFrameArrivesWhole()
        {
            List<ReceiveEventArgs> received = new List<ReceiveEventArgs>();
            System.EventHandler<ReceiveEventArgs> heard = (sender, e) => received.Add(e);
            List<object> lost = new List<object>();
            System.EventHandler reported = (sender, e) => lost.Add(sender);
            NetworkHandler._hServer.DiagnosisEvent += heard;
            ModelDriverManager.Instance.OnMonitorEventOccurred += reported;
            Monitors.Serve(() =>
            {
                using (TcpClient client = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.4"), 0)))
                {
                    client.Connect(IPAddress.Loopback, Constants.SERVER_PORT_NUM);
                    NetworkInterface peer = Monitors.Interface("127.0.0.4");
                    Assert.True(Monitors.Eventually(() => HasSession(peer)));

                    // it never answers: false after the time-out, and reported as lost
                    Stopwatch watch = Stopwatch.StartNew();
                    string response;
                    Assert.False(NetworkHandler.Request(peer, MdmCommand.GetStatus, null, out response));
                    // The request fails after about five times the interface time-out, 5 × 200 =
                    // 1000 ms, so the accepted range is 900 to 3000 ms. The loss is reported once
                    // through OnMonitorEventOccurred, with the peer's interface as sender.
                    Assert.InRange(watch.ElapsedMilliseconds, 5 * peer.TimeOut - 100, 5 * peer.TimeOut + 2000);
                    Assert.Equal(new object[] { peer }, lost);

                    // The packet option is set before the frame is sent, and it comes back on the
                    // raised event.
                    NetworkHandler._hServer.SetPacketObjectOption(peer, Constants.PACKET_OBJECT_NET_PROTOCOL);
                    byte[] frame = ProtocolBuilder.BuildFrame(PacketType.DG, Encoding.UTF8.GetBytes("SDT OK split"));
                    // The frame is written as its first 7 bytes, then a 200 ms pause, then the
                    // rest. The server must wait for the whole frame and raise DiagnosisEvent
                    // once, not once per write.
                    client.GetStream().Write(frame, 0, 7);
                    client.GetStream().Flush();
                    System.Threading.Thread.Sleep(200);
                    client.GetStream().Write(frame, 7, frame.Length - 7);
                    Assert.True(Monitors.Eventually(() => received.Count > 0));
                }
            }, Monitors.Interface(monitors.First));
            NetworkHandler._hServer.DiagnosisEvent -= heard;
            ModelDriverManager.Instance.OnMonitorEventOccurred -= reported;
            // Exactly one event is raised, carrying the complete payload and the sender's address
            // 127.0.0.4.
            ReceiveEventArgs e = Assert.Single(received);
            Assert.Equal("SDT OK split", Assert.IsType<DiagnosisCommandResponse>(e.Data).Payload);
            Assert.Equal(IPAddress.Parse("127.0.0.4"), e.IP);
            Assert.Equal(Constants.PACKET_OBJECT_NET_PROTOCOL, e.PacketObjectOption);
        }
    }
}
