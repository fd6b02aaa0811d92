/*
 * Bundles one queued scan with its discovery, its general settings, and the config, classify and
 * naming lists it uses. Network_discovery_id and the Network_discovery object are assigned
 * separately, so nothing keeps them matched. Every list stays null until assigned.
 */
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class Network_scan_que
    {
        public int Network_scan_que_id { get; set; }
        public int Network_discovery_id { get; set; }
        public Network_discovery Network_discovery { get; set; }
        public string Site_id { get; set; }
        public Nd_general Nd_general { get; set; }
        public string Status { get; set; }
        public string Information { get; set; }
        public List<Network_scan_config> Network_scan_configWMIs { get; set; }
        public List<Network_scan_config> Network_scan_configWMIRegs { get; set; }
        public List<Network_scan_config> Network_scan_configSSHs { get; set; }
        public List<Network_scan_classify_rule> Network_scan_classify_rules { get; set; }
        public List<Network_scan_naming> Network_scan_namings { get; set; }
    }
}
