/*
 * Status result holding a domain's federation settings: log-on, log-off, metadata and discovery
 * URIs, issuer, brand name, signing certificates as strings, preferred protocol and an optional
 * MFA flag.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public class O365DomainFedSettings : StatusResult
    {
        public string ActiveLogOnUri { get; set; }
        public string DefaultInteractiveAuthenticationMethod { get; set; }
        public string FederationBrandName { get; set; }
        public string IssuerUri { get; set; }
        public string LogOffUri { get; set; }
        public string MetadataExchangeUri { get; set; }
        public string Name { get; set; }
        public string NextSigningCertificate { get; set; }
        public string OpenIdConnectDiscoveryEndpoint { get; set; }
        public string PassiveLogOnUri { get; set; }
        public PreferredAuthenticationProtocol PreferredAuthenticationProtocol { get; set; }
        public string SigningCertificate { get; set; }
        /// <summary>
        /// Nullable bool, so null means the value was not supplied, not false.
        /// </summary>
        public bool? SupportsMfa { get; set; }
    }
}
