using System.IO;
using log4net;
using log4net.Config;

namespace LogManager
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
        }
        public static Logger Instance {get{return null;}}
        public void Debug(string message)
        {
            
        }
    }
}
