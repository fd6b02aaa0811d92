using System;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    /// <summary>
    /// Classification rule applied to scanned devices; the same shape as Network_scan_naming, so
    /// changes to one usually need the same change in the other.
    /// </summary>
    public class Network_scan_classify_rule
    {
        /// <summary>
        /// Set or get id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Set or get name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Set or get is_enabled.
        /// </summary>
        public Int16 Is_enabled { get; set; }

        /// <summary>
        /// Set or get criteria.
        /// </summary>
        public string Criteria { get; set; }

        /// <summary>
        /// Set or get output_value.
        /// </summary>
        public string Output_value { get; set; }

        /// <summary>
        /// Set or get run_order.
        /// </summary>
        public int Run_order { get; set; }

        /// <summary>
        /// Set or get stop_if_matched.
        /// </summary>
        public Int16 Stop_if_matched { get; set; }
    }
}
