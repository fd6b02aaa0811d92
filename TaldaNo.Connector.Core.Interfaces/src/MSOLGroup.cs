/*
 * Status result describing a cloud group: names, email and proxy addresses, integer type and
 * validation codes, manager, object id and untyped licenses.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public class MsolGroup : StatusResult
    {
        public string CommonName { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        public int GroupType { get; set; }

        public bool IsSystem { get; set; }

        public string ManagedBy { get; set; }

        public string ObjectId { get; set; }

        public string[] ProxyAddresses { get; set; }

        public int ValidationStatus { get; set; }

        /// <summary>
        /// Declared as object, so readers must cast or inspect the value.
        /// </summary>
        public object Licenses { get; set; }
    }
}
