/*
 * Cumulative levels where each adds its own bit to the level below, e.g. Warning = 4+2+1 = 7,
 * while All and Trace are both 63.
 */
using System;

namespace TaldaNo.Connector.Core
{
    [Flags]
    public enum LoggingLevel : int
    {
        Off = 0,
        Critical = 0x00000001,
        Error = 0x00000002 + Critical,
        Warning = 0x00000004 + Error,
        Information = 0x00000008 + Warning,
        Verbose = 0x00000010 + Information,
        All = 0x00000020 + Verbose,
        Trace = 0x00000020 + Verbose,
    }
}
