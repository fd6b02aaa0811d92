/*
 * Serializable add-on outcome. Because it extends AuthorizedActionResult, a Code and Message
 * accompany the proxy id, secret, source id, expiry, full-sync flag and descriptive source
 * strings.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class AddOnResult: AuthorizedActionResult
    {
        public string ProxyId { get; set; }

        public string Secret { get; set; }

        public int ProvSourceId { get; set; }

        public string SourceName { get; set; }

        public string SourceType { get; set; }

        public DateTime Expires { get; set; }

        public bool DoFullSync { get; set; }

        public string SourceId { get; set; }

        public string SourceCustom { get; set; }

        public string SourceCustom2 { get; set; }
    }
}
