using System;
using System.Diagnostics;
using System.Threading;
using MonitorStandIn;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.DriverManager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SignageMonitor.SDK.Tests
{
    /// <summary>
    /// Two monitor stand-ins on 127.0.0.2 and 127.0.0.3, and the driver plug-ins loaded.
    /// </summary>
    public class Monitors : IDisposable
    {
        public const int SearchPort = 9871;
        /// <summary>
        /// The first monitor's list {1, 2, 2} contains a duplicate on purpose; MonitorListTests
        /// expects CheckMonitorList to report it as {1, 2} with a count of 2. The second monitor's
        /// empty list must give a count of 0.
        /// </summary>
        public readonly StandInMonitor First = new StandInMonitor("127.0.0.2", "AA:BB:CC:DD:EE:02", "GP4_FHD_32", "03.01.05", new[] { 1, 2, 2 });
        public readonly StandInMonitor Second = new StandInMonitor("127.0.0.3", "AA:BB:CC:DD:EE:03", "GP4_UHD_43", "04.00.01", new int[0]);

        public Monitors()
        {
            // The two monitor addresses go into the environment before the monitors start and
            // before InitMDM runs. SearchFindsTheMonitorsOfEachModel expects exactly these two in
            // its results.
            Environment.SetEnvironmentVariable("SIGNAGE_SEARCH_ADDRESS", "127.0.0.2,127.0.0.3");
            foreach (StandInMonitor monitor in new[] { First, Second })
            {
                monitor.SearchPort = SearchPort;
                monitor.Start();
            }
            ModelDriverManager.Instance.InitMDM();
        }

        public static NetworkInterface Interface(string ip, string mac = null)
        {
            // The upper-case "NETWORK" matters: ModelRulesTests shows that any other spelling
            // makes ToString fall back to the RS232 form. A TimeOut of 200 makes the silent-peer
            // test expect a failure after about 5 × 200 = 1000 ms.
            return new NetworkInterface { IPAddress = ip, MACAddress = mac, TimeOut = 200, ConnectionType = "NETWORK" };
        }

        public static NetworkInterface Interface(StandInMonitor monitor)
        {
            return Interface(monitor.IP.ToString(), monitor.MAC);
        }

        /// <summary>
        /// Runs the body with the server and the listed monitors' sessions started, and stops them after.
        /// </summary>
        public static void Serve(Action body, params NetworkInterface[] list)
        {
            ModelDriverManager.Instance.InitServer(new System.Collections.Generic.List<NetworkInterface>(list));
            try
            {
                body();
            }
            finally
            {
                // Stop runs in finally, so a failing assertion in the body cannot leave the server
                // and its sessions running into the next test.
                ModelDriverManager.Instance.Stop();
            }
        }

        /// <summary>
        /// Polls the condition every 20 ms. It returns true as soon as the condition holds and
        /// false once more than the given time has passed, so callers wrap it in Assert.True
        /// instead of blocking forever.
        /// </summary>
        public static bool Eventually(Func<bool> condition, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs once, after the last test of the collection, and stops both monitors.
        /// </summary>
        public void Dispose()
        {
            First.Stop();
            Second.Stop();
        }
    }

    /// <summary>
    /// ICollectionFixture makes xUnit build a single Monitors instance for all classes marked
    /// [Collection("monitors")]. Those classes can take it in their constructors.
    /// </summary>
    [CollectionDefinition("monitors")]
    public class MonitorCollection : ICollectionFixture<Monitors>
    {
    }
}
