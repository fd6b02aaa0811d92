/*
 * Hands out named loggers through a replaceable factory that GetLogger calls on each request, so a
 * logger already handed out does not change when Factory is set later. The default factory wraps
 * the name in a logger that formats the message with SafeFormat and forwards it to Log, prefixed
 * by that name.
 */
using System;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Hands out the core's named loggers. By default they write through Log; a host replaces the
    /// factory (see ZENMEZO.Core.Helpers.Log4net.Log4NetLogger) before its loggers are created.
    /// </summary>
    public static class CoreLogger
    {
        private static Func<string, ILogger> s_factory = name => new LogLogger(name);

        public static Func<string, ILogger> Factory
        {
            get { return s_factory; }
            // Setting null puts back the default factory, so GetLogger never calls a null
            // delegate.
            set { s_factory = value ?? (name => new LogLogger(name)); }
        }

        public static ILogger GetLogger(string name)
        {
            return s_factory(name);
        }

        private sealed class LogLogger : ILogger
        {
            private readonly string m_name;

            public LogLogger(string name)
            {
                m_name = name;
            }

            /// <summary>
            /// Debug goes to Log.Verbose and UberVerbose goes to Log.Trace.
            /// </summary>
            public void DebugFormat(string log, params object[] args)
            {
                Log.Verbose("{0}: {1}", m_name, SafeFormat.Format(log, args));
            }

            public void ErrorFormat(string log, params object[] args)
            {
                Log.Error("{0}: {1}", m_name, SafeFormat.Format(log, args));
            }

            public void UberVerboseFormat(string log, params object[] args)
            {
                Log.Trace("{0}: {1}", m_name, SafeFormat.Format(log, args));
            }

            public void WarnFormat(string log, params object[] args)
            {
                Log.Warning("{0}: {1}", m_name, SafeFormat.Format(log, args));
            }
        }
    }
}
