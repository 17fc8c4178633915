using System.IO;
using log4net;
using log4net.Config;

namespace SELSALIO.SignageMonitor.SDK.Core.LogManager
{
    public sealed class Logger
    {
        /// <summary>
        /// Runs once per application domain, before Logger is first used, loading log4net settings
        /// from that file.
        /// </summary>
        static Logger()
        {
            XmlConfigurator.Configure(new FileInfo(ConfigurationManager.log4ConfigurationPath));
        }

        static Logger instance = new Logger();
        private readonly ILog logger;

        private Logger()
        {
            logger = log4net.LogManager.GetLogger(typeof(Logger));
        }
        public static Logger Instance {get{return instance;}}
        public void Debug(string message)
        {
            logger.Debug(message);
        }

        /// <summary>
        /// The SDK's log4net logger.
        /// </summary>
        public static ILog Log { get { return instance.logger; } }

        /// <summary>
        /// Writes the message and its arguments as they are, at the given level, marked with the domain.
        /// </summary>
        public static void WriteLog(MessageLevel level, LogDomain domain, string message, object[] args)
        {
            string line = string.Format("[{0}] {1} {2}", domain, message, string.Join(" ", args));
            Log.Logger.Log(typeof(Logger), Log.Logger.Repository.LevelMap[level.ToString()], line, null);
        }
    }
}
