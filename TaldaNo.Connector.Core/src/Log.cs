/*
 * Static logging front end that writes formatted lines to a TraceSource's listeners and also
 * raises a raw event for subscribers. The static constructor records the process module name and
 * id, removes the "Default" listener and loads per-class level filters from the source's "filter"
 * attribute. Every public level method goes through TraceEvent. TraceEvent checks the level mask,
 * finds the first caller outside Log and Event on the stack, applies the most specific matching
 * filter, and then builds one prefixed line per line of message text. Operation ids come from two
 * places: a per-thread data slot set by StartLogicalOperation, and one global value shared by all
 * threads.
 */
#region Using Directives

using System;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;	
using System.Diagnostics;
using System.Text;
using System.Security.Permissions;

#endregion	

namespace TaldaNo.Connector.Core
{
	/// <summary>
	/// A class for logging and debugging.  Uses the built in DebugTracing system.  Run 'tracecfg /help' from the .NET command prompt to learn how to configure
	/// the output.
	/// </summary>
	public class Log
	{
		#region Static Fields

		/// <summary>
		/// StringToLoggingLevel returns this when a string fails to parse, so an unreadable level
		/// in the filter attribute becomes Off for that entry.
		/// </summary>
		private const LoggingLevel DEFAULT_LEVEL = LoggingLevel.Off;
		/// <summary>
		/// Deprecated constant.
		/// </summary>
		[Obsolete("Deprecated constant.  Use LoggingLevel enum.")]
		public const int SOURCE_LEVEL_TRACE = 63;

		private static readonly TraceSource m_traceSource = new TrinidadTraceSource("Trinidad");
		private static readonly Dictionary<string, LoggingLevel> m_filters = new Dictionary<string, LoggingLevel>();
		/// <summary>
		/// A named data slot holds a separate value for each thread, so OperationId only sees what
		/// the current thread stored.
		/// </summary>
		private static readonly LocalDataStoreSlot m_dataSlot = Thread.GetNamedDataSlot("TaldaNo.Connector.Core.Log");

		#endregion

		#region Static Constructor

		static Log()
		{
			string initValues;

			m_globalOperationId = null;
			using (Process process = Process.GetCurrentProcess())
			{
				m_moduleName = process.MainModule.ModuleName;
				m_id = process.Id;
			}

			// Removing the listener named Default leaves only the configured listeners to receive
			// lines.
			m_traceSource.Listeners.Remove("Default");
			//populate our source filters
			initValues = m_traceSource.Attributes["filter"];
			if (!string.IsNullOrEmpty(initValues))
			{
				// Split() with no arguments splits on whitespace, so the attribute reads like
				// "A.B:Error A:Off". Runs of spaces produce empty entries, which the next check
				// skips.
				foreach (string entryAndLevel in initValues.Split())
				{
					if (!string.IsNullOrEmpty(entryAndLevel))
					{
						string[] parts = entryAndLevel.Split(":".ToCharArray());
						if (parts.Length != 2)
						{
							// An exception thrown here fails the type initializer, so every later
							// use of Log throws TypeInitializationException.
							throw new ArgumentException(string.Format("Expected filter element to be in form <class>:<level>, not '{0}'", entryAndLevel));
						}
						string entry = parts[0];
						string level = parts[1];
						// If a class name appears twice, the later entry replaces the earlier one.
						m_filters[entry] = StringToLoggingLevel(level);
					}
				}
			}
		}

		#endregion
		
		#region Static Public Properties

		/// <summary>
		/// Get or set the TraceDebugger's source level to be used with any TraceListeners installed inside
		/// the debugger.
		/// </summary>
		/// <remarks>
		/// If source filtering is enabled in the application configuration file (.config) and there are
		/// entries in the filter, any entries default to the level set here.
		/// </remarks>
		[Obsolete("This property has been deprecated.  Use the LoggingLevel property instead.")]
		public static SourceLevels Level
		{
			get { return (SourceLevels) LoggingLevel; }
			set { LoggingLevel = (LoggingLevel) value; }
		}

		public static TraceListenerCollection Listeners
		{
			get { return m_traceSource.Listeners; }
		}

		public static LoggingLevel LoggingLevel
		{
			get { return (LoggingLevel) m_traceSource.Switch.Level; }
			set { m_traceSource.Switch.Level = (SourceLevels) value; }
		}

		public static object OperationId
		{
			// Returns null on any thread that has not called StartLogicalOperation, or after
			// StopLogicalOperation.
			get { return Thread.GetData(m_dataSlot); }
		}
	    private static object m_globalOperationId;
	    public static object GlobalOperationId
	    {
	        get { return m_globalOperationId; }
            set { m_globalOperationId = value; }
	    }
		#endregion

		#region Static Public Methods

		public static string ArrayToString(Array array)
		{
			StringBuilder arrayContents = new StringBuilder();

			// Shows at most ten items. For a 12-element array this gives ten values, then "...",
			// with Length=12.
			for (int i = 0; i < array.Length && i < 10; ++i)
			{
				if (i > 0)
					arrayContents.Append( ", " );

				arrayContents.Append( Convert.ToString( array.GetValue(i) ) );
			}

			if (array.Length > 10)
				arrayContents.Append( "..." );
			
			return string.Format( "(Length={0}, Items=({1}))", array.Length, arrayContents );
		}

		public static void Critical( string format, params object[] args )
		{
			TraceEvent( TracingEventType.Critical, format, args );
		}

		public static void Error( string format, params object[] args )
		{
			TraceEvent( TracingEventType.Error, format, args );
		}

	    private static string FormatDateTime( DateTime dt )
	    {
	        // With zzzz the offset is written as hours and minutes separated by a colon.
	        string tmp = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff zzzz}", dt);
	        try
	        {
	            // The offset's colon sits at index 27, so dropping that one character turns +05:00
	            // into +0500. If the string is shorter, Substring throws and the catch keeps the
	            // unmodified text.
	            tmp = tmp.Substring(0, 27) + tmp.Substring(28);
	        }
	        catch (Exception) { }
	        return tmp;
	    }

        public static void Information(string format, params object[] args)
		{
			TraceEvent( TracingEventType.Information, format, args );
		}

		public static string ListToString<T>( IList<T> list )
		{
			StringBuilder listContents = new StringBuilder();

			for (int i = 0; i < list.Count && i < 10; ++i)
			{
				if (i > 0)
					listContents.Append( ", " );

				listContents.Append( Convert.ToString( list[i] ) );
			}

			if (list.Count > 10)
				listContents.Append( "..." );
			
			return string.Format( "(Count={0}, Items=({1}))", list.Count, listContents );
		}

		public static void StartLogicalOperation( object operationId )
		{
			Thread.SetData(m_dataSlot, operationId);
		}

		public static void StopLogicalOperation()
		{
			Thread.SetData(m_dataSlot, null);
		}

		/// <summary>
		/// Convert a string indication to a source level
		/// </summary>
		/// <param name="logLevel">A string level ( Error, Warning, Information, Verbose, off ( default ) )</param>
		[Obsolete("This method has been deprecated.  Use StringToLoggingLevel instead.")]
		public static SourceLevels StringToLevel(string logLevel)
		{
			if (logLevel.Equals("Error", StringComparison.OrdinalIgnoreCase))
			{
				return SourceLevels.Error;
			}
			if (logLevel.Equals("Warning", StringComparison.OrdinalIgnoreCase))
			{
				return SourceLevels.Warning;
			}
			if (logLevel.Equals("Information", StringComparison.OrdinalIgnoreCase))
			{
				return SourceLevels.Information;
			}
			if (logLevel.Equals("Verbose", StringComparison.OrdinalIgnoreCase))
			{
				return SourceLevels.Verbose;
			}
			if (logLevel.Equals("Trace", StringComparison.OrdinalIgnoreCase))
			{
				return SourceLevels.Verbose; // backwards compat.. tracing was undifferentiated before, so allow for legacy usage of Trace.
			}
			if (logLevel.Equals("Off", StringComparison.OrdinalIgnoreCase))
			{
				return SourceLevels.Off;
			}
			// Any unrecognized string maps to Information here, whereas StringToLoggingLevel maps
			// it to Off.
			return SourceLevels.Information;
		}

		public static LoggingLevel StringToLoggingLevel(string loggingLevel)
		{
			try
			{
				// Matching ignores case. A null string raises ArgumentNullException, which derives
				// from ArgumentException, so null also falls back to DEFAULT_LEVEL.
				return (LoggingLevel)Enum.Parse(typeof(LoggingLevel), loggingLevel, true);
			}
			catch (ArgumentException)
			{
				return DEFAULT_LEVEL;
			}
		}

		public static void Trace( string format, params object[] args )
		{
			TraceEvent( TracingEventType.Trace, format, args );
		}

        public static event RawTrace RawTraceListeners;

        private static void TraceEvent(TracingEventType tracingEventType, string format, params object[] args)
        {
            if ((m_traceSource.Listeners != null || RawTraceListeners != null) && (!string.IsNullOrEmpty(format)))
            {
                // The event type's bit must be set in the current level mask; otherwise nothing is
                // formatted or sent.
                if (((int)tracingEventType & (int)LoggingLevel) != 0)
                {
                    //find the caller method info
                    MethodBase method;
                    // Frame 1 skips TraceEvent itself. The loop then skips frames declared in Log
                    // or Event, leaving method as the first outside caller, or null when the stack
                    // runs out.
                    int i = 1;
                    while ((method = new StackFrame(i).GetMethod()) != null && (method.DeclaringType == typeof(Log) || method.DeclaringType == typeof(Event)))
                        ++i;

                    string className = method == null ? string.Empty : method.DeclaringType.FullName;

                    //check filters before we do any expensive work
                    if (!string.IsNullOrEmpty(className) && m_filters.Count > 0)
                    {
                        // Walks from the full class name toward the root. For "A.B.C" it tries
                        // "A.B.C", then "A.B", then "A", then ".". The first entry found decides:
                        // if its mask covers the event type the line is logged, otherwise the
                        // method returns. When no entry is found, the line is logged.
                        string entry = className;
                        LoggingLevel levelSwitch;
                        while (true)
                        {
                            if (m_filters.TryGetValue(entry, out levelSwitch))
                            {
                                if ((((int)tracingEventType & (int)levelSwitch) != 0))
                                {
                                    break;
                                }
                                return;
                            }
                            if (entry == ".")
                            {
                                break;
                            }
                            int dotIndex = entry.LastIndexOf('.');
                            // "." serves as a root key, so a filter named "." applies to every
                            // class that has no more specific entry.
                            entry = (dotIndex == -1) ? "." : entry.Substring(0, dotIndex);
                        }

                    }

                    if (m_traceSource.Listeners != null)
                    {
                        //build the formatted string
                        string stringToLog = SafeFormat.Format(format, args);
                        object opId = OperationId;
                        object globalOpId = GlobalOperationId;
                        // The operation ids are added only when set. The global id is written as
                        // ",{id}" inside the bracket after the thread id.
                        string operationOut = opId != null ? "{" + opId + "}" : string.Empty;
                        string globalOperationOut = globalOpId != null ? ",{" + globalOpId + "}" : string.Empty;
                        string shortClassName = method == null || method.DeclaringType == null ? "<Unknown class>" : method.DeclaringType.Name;
                        string methodName = method == null ? "<Unknown method>" : method.Name;
                        int threadId = Thread.CurrentThread.ManagedThreadId;
                        // This produces a prefix like "[time] module[pid,thread,{global}] Error:
                        // {op}Class.Method", and each message line is appended after a colon.
                        string syslogLine = string.Format("[{0}] {1}[{2},{3}{4}] {5}: {6}{7}.{8}", FormatDateTime(DateTime.Now), m_moduleName, m_id, threadId, globalOperationOut, tracingEventType, operationOut, shortClassName, methodName);
                        //break up the string into separate lines for better trace logging
                        foreach (string line in stringToLog.Split(new[] { '\n', '\r' }))
                        {
                            if (!string.IsNullOrEmpty(line))
                            {
                                //write to the TraceSource 
                                string output = string.Format("{0}: {1}", syslogLine, line);
                                foreach (TraceListener listener in m_traceSource.Listeners)
                                {
                                    try
                                    {
                                        // Exceptions from a listener are swallowed, so one failing
                                        // listener neither stops the others nor reaches the
                                        // caller.
                                        listener.WriteLine(output);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }

                    if (RawTraceListeners != null)
                    {
                        try
                        {
                            // Raw subscribers get the unformatted format string and arguments plus
                            // the calling method. Any exception they throw is swallowed.
                            RawTraceListeners(tracingEventType, m_globalOperationId, OperationId, method, format, args);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

		public static void Verbose( string format, params object[] args )
		{
			TraceEvent( TracingEventType.Verbose, format, args );
		}

		public static void Warning( string format, params object[] args )
		{
			TraceEvent( TracingEventType.Warning, format, args );
		}
		#endregion
		#region Static Private Fields

		private readonly static string m_moduleName;
		private readonly static int m_id;
		#endregion
	}
}
