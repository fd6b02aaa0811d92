using log4net;
using TaldaNo.Connector.Core;

namespace ZENMEZO.Core.Helpers.Log4net
{
    /// <summary>
    /// The core's ILogger written through a log4net logger of the same name.
    /// </summary>
    public class Log4NetLogger : ILogger
    {
        private readonly ILog m_logger;

        public Log4NetLogger(string name)
        {
            m_logger = LogManager.GetLogger(name);
        }

        /// <summary>
        /// Makes every core logger created after this call write through log4net; calling it again
        /// changes nothing.
        /// </summary>
        public static void RegisterAsCoreLogger()
        {
            CoreLogger.Factory = name => new Log4NetLogger(name);
        }

        public void DebugFormat(string log, params object[] args)
        {
            m_logger.DebugFormat(log, args);
        }

        public void ErrorFormat(string log, params object[] args)
        {
            m_logger.ErrorFormat(log, args);
        }

        public void UberVerboseFormat(string log, params object[] args)
        {
            m_logger.VerboseDebug(SafeFormat.Format(log, args));
        }

        public void WarnFormat(string log, params object[] args)
        {
            m_logger.WarnFormat(log, args);
        }
    }
}
