using System.IO.Ports;
using System.Threading;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;

namespace SELSALIO.SignageMonitor.SDK.Core.SerialManager
{
    /// <summary>
    /// All members are static, so every caller shares one port slot and one lock; the type holds no
    /// per-instance state.
    /// </summary>
    public sealed class SerialHandler
    {
        private static ReaderWriterLock _rwLock = new ReaderWriterLock();
        private static SerialPort _serialPort = null;
        /// <summary>
        /// Any input string, including null or empty, yields Parity.None.
        /// </summary>
        private static Parity ConvertString2Parity(string strParity)
        {
            return Parity.None;
        }
        private static StopBits ConvertString2StopBits(string strStopBits)
        {
            return StopBits.One;
        }
        public static bool StartSession(SerialInterface inf)
        {
            return true;
        }
        /// <summary>
        /// Returns null for every interface, so callers must check before using the port.
        /// </summary>
        public static SerialPort Open(SerialInterface inf)
        {
            return null;
        }
        public static void StopSession()
        {
        }
        public static void Close(SerialPort serialPort)
        {
        }
        public static bool Request(SerialInterface inf, byte[] cliCommand, out string cliResponse)
        {
            cliResponse = "";
            return true;
        }
        /// <summary>
        /// Clears the response to empty before reporting success, ignoring both the code and the
        /// command bytes.
        /// </summary>
        public static bool Request(SerialInterface inf, string cliCommandCode, byte[] cliCommand, out string cliResponse)
        {
            cliResponse = "";
            return true;
        }
    }
}
