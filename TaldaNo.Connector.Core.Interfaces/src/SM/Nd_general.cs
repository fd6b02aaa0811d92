/*
 * Holds one set of general scan settings; the Is_ flags are Int16 rather than bool, so they accept
 * values other than 0 and 1.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class Nd_general
    {
        public int Nd_general_id { get; set; }
        public string Scan_speed { get; set; }
        public Int16 Is_wol_enabled { get; set; }
        public string Scan_exclusions { get; set; }
        public Int16 Is_verbose_log_enabled { get; set; }
    }
}
