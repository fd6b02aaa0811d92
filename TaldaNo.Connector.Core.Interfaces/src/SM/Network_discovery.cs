/*
 * Groups a named discovery's per-protocol accounts with its Device_range text. Each account is a
 * separate reference that is null until set, and several may point to one Nd_account.
 */
namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class Network_discovery
    {
        public string Name { get; set; }
        public Nd_account Nd_account_windows { get; set; }
        public Nd_account Nd_account_telnet { get; set; }
        public Nd_account Nd_account_ssh { get; set; }
        public Nd_account Nd_account_snmp { get; set; }
        public Nd_account Nd_account_http { get; set; }
        public Nd_account Nd_account_esx { get; set; }
        public Nd_account Nd_account_vpro { get; set; }
        public string Device_range { get; set; }
    }
}
