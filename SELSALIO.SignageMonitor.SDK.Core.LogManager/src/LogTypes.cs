using System;
using System.IO;

namespace SELSALIO.SignageMonitor.SDK.Core.LogManager
{
    /// <summary>
    /// Level of a WriteLog line, named as log4net names its levels.
    /// </summary>
    public enum MessageLevel
    {
        ERROR
    }

    /// <summary>
    /// Part of the SDK that writes a WriteLog line.
    /// </summary>
    public enum LogDomain
    {
        MODEL_DRIVER
    }

    public static class ConfigurationManager
    {
        /// <summary>
        /// log4net.config beside the LogManager assembly.
        /// </summary>
        public static string log4ConfigurationPath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(ConfigurationManager).Assembly.Location), "log4net.config"); }
        }
    }
}

namespace SELSALIO.SignageMonitor.SDK.Core.CommonDriver
{
    public static class DebugTracer
    {
        /// <summary>
        /// Text of an exception for the log: its type, message and the method that threw it.
        /// </summary>
        public static string ExceptionText(Exception ex)
        {
            return string.Format("{0}: {1} (in {2})", ex.GetType().FullName, ex.Message, ex.TargetSite);
        }
    }
}
