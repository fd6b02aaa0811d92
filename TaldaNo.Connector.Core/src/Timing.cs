using System.Diagnostics;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// High resolution timestamps in Stopwatch ticks.
    /// </summary>
    public static class Timing
    {
        public static long Now()
        {
            return Stopwatch.GetTimestamp();
        }

        public static long TicksToMicros(long ticks)
        {
            return ticks * 1000000 / Stopwatch.Frequency;
        }
    }
}
