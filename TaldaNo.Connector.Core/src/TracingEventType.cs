/*
 * Single-bit event types on the LoggingLevel bits, e.g. Warning 4 is contained in
 * LoggingLevel.Warning 7.
 */
namespace TaldaNo.Connector.Core
{
    public enum TracingEventType : int
    {
        Critical = 0x00000001,
        Error = 0x00000002,
        Warning = 0x00000004,
        Information = 0x00000008,
        Verbose = 0x00000010,
        Trace = 0x00000020,
    }
}
