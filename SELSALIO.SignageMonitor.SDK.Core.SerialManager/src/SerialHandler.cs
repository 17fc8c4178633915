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
        /// A Parity name (None, Odd, Even, Mark, Space, in any case); another name throws ArgumentException.
        /// </summary>
        private static Parity ConvertString2Parity(string strParity)
        {
            return (Parity)System.Enum.Parse(typeof(Parity), strParity, true);
        }
        private static StopBits ConvertString2StopBits(string strStopBits)
        {
            return (StopBits)System.Enum.Parse(typeof(StopBits), strStopBits, true);
        }
        /// <summary>
        /// Opens the shared port that later requests use; false when it cannot be opened.
        /// </summary>
        public static bool StartSession(SerialInterface inf)
        {
            _rwLock.AcquireWriterLock(Constants.SHARED_DATA_ROCK_TIMEOUT);
            try
            {
                if (_serialPort == null)
                    _serialPort = Open(inf);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }
        /// <summary>
        /// Opens the interface's port; commands and answers are lines ending with a carriage return.
        /// </summary>
        public static SerialPort Open(SerialInterface inf)
        {
            SerialPort serialPort = new SerialPort(inf.COMPortName, inf.COMPortBaudRate, ConvertString2Parity(inf.COMPortParity), inf.COMPortDataBits, ConvertString2StopBits(inf.COMPortStopBits));
            serialPort.ReadTimeout = inf.TimeOut;
            serialPort.WriteTimeout = inf.TimeOut;
            serialPort.NewLine = "\r";
            serialPort.Open();
            return serialPort;
        }
        public static void StopSession()
        {
            _rwLock.AcquireWriterLock(Constants.SHARED_DATA_ROCK_TIMEOUT);
            try
            {
                Close(_serialPort);
                _serialPort = null;
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
        }
        public static void Close(SerialPort serialPort)
        {
            if (serialPort != null)
                serialPort.Close();
        }
        public static bool Request(SerialInterface inf, byte[] cliCommand, out string cliResponse)
        {
            return Request(inf, null, cliCommand, out cliResponse);
        }
        /// <summary>
        /// Writes the command (the code's bytes when cliCommand is null) and reads the monitor's answer,
        /// through the shared port or, without a session, a port opened for this request alone.
        /// False when the port cannot be opened or no answer comes within the time-out.
        /// </summary>
        public static bool Request(SerialInterface inf, string cliCommandCode, byte[] cliCommand, out string cliResponse)
        {
            cliResponse = null;
            byte[] command = cliCommand ?? System.Text.Encoding.ASCII.GetBytes(cliCommandCode);
            _rwLock.AcquireWriterLock(Constants.SHARED_DATA_ROCK_TIMEOUT);
            SerialPort serialPort = _serialPort;
            try
            {
                if (serialPort == null)
                    serialPort = Open(inf);
                serialPort.DiscardInBuffer();
                serialPort.Write(command, 0, command.Length);
                serialPort.Write(serialPort.NewLine);
                cliResponse = serialPort.ReadLine();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                if (serialPort != _serialPort)
                    Close(serialPort);
                _rwLock.ReleaseWriterLock();
            }
        }
    }
}
