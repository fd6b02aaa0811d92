using System;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    /// <summary>
    /// Naming rule for scanned devices; mirrors Network_scan_classify_rule field for field.
    /// </summary>
    public class Network_scan_naming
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
