/*
 * Holds a domain name, a domain object id and an IsUpn flag.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public class ProxyDomainInfo
    {
        public string DomainName { get; set; }
        public string DomainObjectId { get; set; }
        public bool IsUpn { get; set; }
    }
}
