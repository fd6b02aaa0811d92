namespace TaldaNo.Connector.Core.Interfaces.SM
{
    /// <summary>
    /// One network adapter as reported by a scan.
    /// </summary>
    public class Network_adapter
    {
        /// <summary>
        /// Set or get ip_addresses.
        /// </summary>
        public string Ip_addresses { get; set; }

        /// <summary>
        /// Set or get ip_address.
        /// </summary>
        public string Ip_address { get; set; }

        public string Mac_address { get; set; }
    }
}
