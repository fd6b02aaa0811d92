using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Reserved data structure for downstream data when using pipe.MeasureStats()
    /// </summary>
    [Serializable()]
    public sealed class MeasureStatsData
    { 
        /// <summary>
        /// Bytes sent back during a stats measurement.
        /// </summary>
        public byte[] EchoBytes { get; set; }
    }
}
