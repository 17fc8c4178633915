/*
 * Checks the lists the SDK keeps per monitor: MAC registration, the fixed and non-fixed address
 * lists from each monitor, and the recovery list. The recovery list makes the server reconnect
 * lost sessions on its own until StopSession takes a monitor off it. It also checks wake-on-LAN by
 * MAC and the model search over the search port. Most tests run inside Monitors.Serve, so each
 * starts from a freshly initialised server. State that outlives a test, such as the first
 * monitor's Awake flag, stays in the shared fixture.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.DriverManager;
using SELSALIO.SignageMonitor.SDK.Core.NetworkManager;
using SELSALIO.SignageMonitor.SDK.Driver.CommonDriver;
using Xunit;

namespace SignageMonitor.SDK.Tests
{
    [Collection("monitors")]
    public class MonitorListTests
    {
        private readonly Monitors monitors;

        public MonitorListTests(Monitors monitors)
        {
            this.monitors = monitors;
        }

        [Fact]
        public void MacRegistrationTakesTheMonitorsAnswer()
        {
            NetworkInterface first = Monitors.Interface(monitors.First);
            Monitors.Serve(() =>
            {
                MDMControlResponse response = new MDMControlResponse();
                // The response holds the monitor's own reply ("RMA OK" and its MAC), not a result
                // made up by the SDK. The monitor's Registered list gains the loopback address.
                ModelDriver.RegisterMACAddr(new MDMControlRequest { NetworkInterface = first }, ref response);
                Assert.True(response.Successful);
                Assert.Equal(MdmCommand.RegisterMacResponse, response.Data.Command);
                Assert.Equal("RMA OK AA:BB:CC:DD:EE:02", response.Data.Data);
                Assert.Contains(IPAddress.Loopback, monitors.First.Registered);

                // a recovered session registers a MAC once (written so that no other test saved it)
                NetworkInterface recovered = Monitors.Interface("127.0.0.2", "AA-BB-CC-DD-EE-02");
                // The count is taken before the two calls, so RMA commands already sent by other
                // tests do not affect the check.
                int sent = monitors.First.Received.Count(c => c == "RMA");
                Assert.True(NetworkHandler.RecoverySession(recovered));
                Assert.True(NetworkHandler.RecoverySession(recovered));
                // Two recoveries of the same interface send exactly one more RMA.
                Assert.Equal(sent + 1, monitors.First.Received.Count(c => c == "RMA"));
            }, first);
        }

        [Fact]
        public void MonitorListDropsDuplicateEntries()
        {
            NetworkInterface first = Monitors.Interface(monitors.First), second = Monitors.Interface(monitors.Second);
            Monitors.Serve(() =>
            {
                MDMControlResponse response = new MDMControlResponse();
                ModelDriver.CheckMonitorList(new MDMControlRequest { NetworkInterface = first }, ref response);
                Assert.True(response.Successful);
                Assert.Equal(2, response.Data.FixCount);
                // The monitor sent {1, 2, 2}, and the duplicate 2 is dropped, so the count is 2
                // and not 3. The interface's own FixIPList then holds only its own address.
                Assert.Equal(new[] { 1, 2 }, response.Data.FixIPList);
                Assert.Equal(new[] { first.IP }, first.FixIPList);

                response = new MDMControlResponse();
                ModelDriver.CheckMonitorList(new MDMControlRequest { NetworkInterface = second }, ref response);
                Assert.True(response.Successful);
                // The second monitor has an empty list, which gives a count of 0 and an empty
                // list, not null.
                Assert.Equal(0, response.Data.FixCount);
                Assert.Empty(response.Data.FixIPList);
            }, first, second);
        }

        [Fact]
        public void LostMonitorOfTheListComesBackByItself()
        {
            NetworkInterface first = Monitors.Interface(monitors.First);
            Monitors.Serve(() =>
            {
                // Serving an interface puts it on the recovery list, which is what brings it back
                // later in this test.
                Assert.Equal(new[] { "127.0.0.2" }, NetworkHandler._hServer.GetRecoveryList().Select(n => n.IPAddress));
                monitors.First.DropSession();
                // The first wait confirms that the SDK noticed the drop. The second confirms that
                // both ends have a session again, without any call from the test.
                Assert.True(Monitors.Eventually(() => NetworkHandler._hServer.GetCurrentNetworkInfo(first) == null));
                Assert.True(Monitors.Eventually(() => monitors.First.HasSession && NetworkHandler._hServer.GetCurrentNetworkInfo(first) != null));

                // and so when the SDK removes it from its list
                SocketAsyncEventArgs session = Assert.Single(NetworkHandler._hServer.GetMNTList());
                NetworkHandler._hServer.RemoveMNTItem(session);
                Assert.DoesNotContain(session, NetworkHandler._hServer.GetMNTList());
                // Taking the session off the MNT list counts as a loss too, and the count returns
                // to 1 once the monitor reconnects.
                Assert.True(Monitors.Eventually(() => NetworkHandler._hServer.GetMNTList().Count == 1 && monitors.First.HasSession));

                // a stopped session stays stopped
                Assert.True(NetworkHandler.StopSession(first));
                Assert.Empty(NetworkHandler._hServer.GetRecoveryList());
                // Waiting twice the connection time-out gives recovery time to reconnect if it
                // were going to. The monitor must still have no session because StopSession
                // emptied the recovery list.
                System.Threading.Thread.Sleep(2 * Constants.CONNECTION_TIMEOUT);
                Assert.False(monitors.First.HasSession);
            }, first);
        }

        [Fact]
        public void SavedMonitorKeepsItsListsAndComesBackWithTheServer()
        {
            NetworkInterface first = Monitors.Interface(monitors.First);
            // InitServer is called directly rather than through Serve, because the connection info
            // must be removed before Stop in the finally block.
            ModelDriverManager.Instance.InitServer(new List<NetworkInterface> { first });
            try
            {
                // The monitor's address first shows up on the non-fixed list. UpdateRecoveryList
                // moves it to the fixed list, and DeleteRecoveryList then removes it from the
                // non-fixed list.
                Assert.True(Monitors.Eventually(() => StateMachine.GetInfo(first).NoFixIPList.Contains(first.IP)));
                ModelDriver.UpdateRecoveryList(first);
                Assert.Contains(first.IP, first.FixIPList);
                ModelDriver.DeleteRecoveryList(first);
                Assert.DoesNotContain(first.IP, first.NoFixIPList);

                NetworkInterface copy = Monitors.Interface(monitors.First);
                NetworkHandler.UpdateStatusInfo(copy);
                // A new interface object with the same address still gets Connected, so the status
                // is not tied to the object that started the session.
                Assert.Equal(SELSALIO.SignageMonitor.SDK.Core.CommonObject.Enum.State.Connected, copy.Status);

                NetworkHandler._hServer.Close();
                Assert.True(Monitors.Eventually(() => !monitors.First.HasSession));
                // Closing the server ends the session at the monitor's end as well, and
                // RecoveryStart alone must bring it back.
                NetworkHandler.RecoveryStart();
                Assert.True(Monitors.Eventually(() => monitors.First.HasSession && NetworkHandler._hServer.GetCurrentNetworkInfo(first) != null));
            }
            finally
            {
                StateMachine.RemoveConnectionInfo(first);
                ModelDriverManager.Instance.Stop();
            }
        }

        [Fact]
        public void WakeOnLanWakesOnlyTheMonitorWithThatMac()
        {
            string response;
            // The right IP with the wrong MAC fails and leaves the monitor asleep, so the MAC
            // decides which monitor wakes. Awake stays true for the rest of the run, which
            // CommandsGetTheMonitorsAnswers has to allow for.
            Assert.False(NetworkHandler.WOLRequest(Monitors.Interface("127.0.0.2", "AA:BB:CC:DD:EE:09"), out response));
            Assert.False(monitors.First.Awake);
            Assert.True(NetworkHandler.WOLRequest(Monitors.Interface(monitors.First), out response));
            Assert.Equal(Json.WolResponse.Succeed, response);
            Assert.True(monitors.First.Awake);
            // An address with no monitor reports Failed in the response text as well as returning
            // false.
            Assert.False(NetworkHandler.WOLRequest(Monitors.Interface("127.0.0.9", "AA:BB:CC:DD:EE:09"), out response));
            Assert.Equal(Json.WolResponse.Failed, response);
        }

        [Fact]
        public void SearchFindsTheMonitorsOfEachModel()
        {
            IList<string> found;
            // The filter ignores case ("gp4" finds both) and matches part of the model name ("UHD"
            // finds only GP4_UHD_43). Each result reads "IP MAC model".
            ModelDriverManager.Instance.SearchMonitors("gp4", Monitors.SearchPort, 500, out found);
            Assert.Equal(new[] { "127.0.0.2 AA:BB:CC:DD:EE:02 GP4_FHD_32", "127.0.0.3 AA:BB:CC:DD:EE:03 GP4_UHD_43" }, found);
            ModelDriverManager.Instance.SearchMonitors("UHD", Monitors.SearchPort, 500, out found);
            Assert.Equal(new[] { "127.0.0.3 AA:BB:CC:DD:EE:03 GP4_UHD_43" }, found);
            ModelDriverManager.Instance.SearchMonitors("XYZ", Monitors.SearchPort, 300, out found);
            Assert.Empty(found);
            // A port where no monitor listens gives an empty list once the 300 ms wait ends, not
            // an exception.
            ModelDriverManager.Instance.SearchMonitors("GP4", Monitors.SearchPort + 1, 300, out found);
            Assert.Empty(found);
        }
    }
}
