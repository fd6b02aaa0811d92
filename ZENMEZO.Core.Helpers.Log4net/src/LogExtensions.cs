using log4net;
using log4net.Core;

namespace ZENMEZO.Core.Helpers.Log4net
{
    public static class LogExtensions
    {
        /// <summary>
        /// Logs at log4net's Verbose level, below Debug.
        /// </summary>
        public static void VerboseDebug(this ILog logger, string message)
        {
            logger.Logger.Log(typeof(LogExtensions), Level.Verbose, message, null);
        }
    }
}
