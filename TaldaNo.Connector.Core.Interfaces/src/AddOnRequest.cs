/*
 * Request carrying a proxy id, customer id, secret and numeric source id; AddOnResult returns
 * fields of the same names.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public class AddOnRequest
    {
        public string ProxyId { get; set; }
        
        public string CustomerId { get; set; }

        public string Secret { get; set; }

        public int ProvSourceId { get; set; }
    }
}
