/*
 * Describes one scan log file by name, date, size and path, and ties it to a discovery by both id
 * and name, which nothing here keeps consistent.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class Network_scan_log
    {
	    public string Name { get; set; }
        public DateTime LogDate { get; set; }
        public long LogSize { get; set; }
        public string LogPath { get; set; }
        public int Network_discovery_id { get; set; }
        public string Network_discovery_Name { get; set; }
        public string Site_id { get; set; }
    }
}
