using System;
using System.Diagnostics;
using System.IO;
using MonitorStandIn;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.DriverManager;
using SELSALIO.SignageMonitor.SDK.Core.SerialManager;
using SELSALIO.SignageMonitor.SDK.Driver.CommonDriver;
using Xunit;

namespace SignageMonitor.SDK.Tests
{
    /// <summary>
    /// A pseudo-terminal pair made by socat: the SDK on one end, a monitor stand-in (or nobody) on the other.
    /// </summary>
    public sealed class LinePair : IDisposable
    {
        private readonly Process socat;
        public readonly string SdkEnd, MonitorEnd;

        public LinePair()
        {
            // A GUID in the name keeps concurrent or leftover pairs from colliding on the same
            // link paths.
            string name = Path.Combine(Path.GetTempPath(), "sdk-line-" + Guid.NewGuid().ToString("N"));
            SdkEnd = name + "-a";
            MonitorEnd = name + "-b";
            // raw,echo=0 on both ends passes bytes unchanged and keeps the SDK from reading its
            // own command back.
            socat = Process.Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", SdkEnd, MonitorEnd));
            // socat creates the links after it starts, so the constructor waits for both before
            // any port tries to open them.
            Assert.True(Monitors.Eventually(() => File.Exists(SdkEnd) && File.Exists(MonitorEnd)));
        }

        // a pseudo-terminal keeps no parity bit, and .NET refuses a parity that does not stay set
        public SerialInterface Interface(string parity = "none")
        {
            // The 500 ms TimeOut is what the failure test measures against when nothing answers.
            return new SerialInterface { SetID = 1, COMPortName = SdkEnd, COMPortBaudRate = 9600, COMPortDataBits = 8, COMPortParity = parity, COMPortStopBits = "One", TimeOut = 500 };
        }

        public void Dispose()
        {
            // WaitForExit makes sure socat has ended before the using block exits.
            socat.Kill();
            socat.WaitForExit();
        }
    }

    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so they don't contend for
    /// SerialHandler's session state.
    /// </summary>
    [Collection("monitors")]
    public class SerialTests
    {
        [Fact]
        public void SoftwareVersionOverRS232()
        {
            using (LinePair line = new LinePair())
            {
                StandInMonitor monitor = new StandInMonitor("127.0.0.5", "AA:BB:CC:DD:EE:05", "GP4_FHD_32", "05.02.00", new int[0]);
                monitor.ServeSerial(line.MonitorEnd);
                try
                {
                    MDMControlRequest request = new MDMControlRequest { SerialInterface = line.Interface(), ModelName = "GP4_FHD_32", controlParam1 = ControlParam1.SW, controlParam2 = ControlParam2.GET_SW_VERSION };
                    MDMControlResponse response = new MDMControlResponse();
                    ModelDriverManager.Instance.Request(request, ref response);
                    Assert.True(response.Successful);
                    Assert.Equal("05.02.00", response.Value);

                    // through the shared port of a session, and refused for another set ID
                    ModelDriver.StartSession(request, ref response);
                    Assert.True(response.Successful);
                    // The same request is reused, so only SetID changes, and a fresh response
                    // keeps the earlier success from carrying over.
                    request.SerialInterface.SetID = 4;
                    response = new MDMControlResponse();
                    ModelDriverManager.Instance.Request(request, ref response);
                    Assert.False(response.Successful);
                    Assert.Equal("CZ 4 NG", response.CLI);
                    ModelDriver.StopSession(request, ref response);
                }
                finally
                {
                    // Stopping in finally releases the shared session port even when an assertion
                    // fails.
                    SerialHandler.StopSession();
                    monitor.Stop();
                }
            }
        }

        [Fact]
        public void LineFailuresGiveFalse()
        {
            using (LinePair line = new LinePair())
            {
                string response;
                Stopwatch watch = Stopwatch.StartNew();
                // With nobody on MonitorEnd, the request only fails after waiting, and the 400 ms
                // check proves it did not return at once.
                Assert.False(SerialHandler.Request(line.Interface(), "CZ 1"u8.ToArray(), out response));
                Assert.True(watch.ElapsedMilliseconds >= 400);
                Assert.Null(response);

                Assert.False(SerialHandler.Request(line.Interface("Evenish"), "CZ 1"u8.ToArray(), out response));
                SerialInterface missing = line.Interface();
                // A path with no link behind it must fail both for opening a session and for a
                // single request.
                missing.COMPortName = line.SdkEnd + "-missing";
                Assert.False(SerialHandler.StartSession(missing));
                Assert.False(SerialHandler.Request(missing, "CZ 1"u8.ToArray(), out response));
            }
        }
    }
}
