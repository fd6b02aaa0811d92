/*
 * Groups six string properties describing one device and its site; nothing here checks or converts
 * their values.
 */
namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class LastAuditRequest
    {
        public string Name { get; set; }
        public string MACAddress { get; set; }
        public string Site_id { get; set; }
        public string SerialNumber { get; set; }
        public string IPAddress { get; set; }
        public string DeviceType { get; set; }
    }
}
