/*
 * Wraps one shared log4net logger named "VS.AddIn" behind static methods. Callers pick an Init
 * overload to set up log4net, either a basic default setup or an XML configuration read from a
 * file or stream. Each Log method fills in the message with string.Format and forwards it at the
 * matching level.
 */
using System.IO;
using log4net;

namespace VS.Logging
{
    public static class Logger
    {
        /// <summary>
        /// Every method below writes through this one logger, so level and appender settings for
        /// "VS.AddIn" govern all output.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("VS.AddIn");

        public static void Init()
        {
            log4net.Config.BasicConfigurator.Configure();
        }


        public static void Init(FileInfo configFile)
        {
            log4net.Config.XmlConfigurator.Configure(configFile);
        }

        public static void Init(Stream configFile)
        {
            log4net.Config.XmlConfigurator.Configure(configFile);
        }

        /// <summary>
        /// The message is a composite format string. For example, ("{0} items", 3) logs "3 items",
        /// and literal braces must be doubled.
        /// </summary>
        public static void LogInfo(string message, params object[] parameters)
        {
            Log.Info(string.Format(message, parameters));
        }

        public static void LogDebug(string message, params object[] parameters)
        {
            Log.Debug(string.Format(message, parameters));
        }

        public static void LogWarn(string message, params object[] parameters)
        {
            Log.Warn(string.Format(message, parameters));
        }

        public static void LogError(string message, params object[] parameters)
        {

            Log.Error(string.Format(message, parameters));
        }

        public static void LogFatal(string message, params object[] parameters)
        {
            Log.Fatal(string.Format(message, parameters));
        }

    }
}
