/*
 * Status result describing one cloud domain: ids, authentication type, default and initial flags,
 * status, ownership, capabilities, federation issuer data and a DomainOperation value.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    public class O365Domain: StatusResult
    {
        public string ID { get; set; }
        public int ApplicationID { get; set; }
        public DomainAuthenticationType Authentication  { get; set; }
        public Boolean IsDefault { get; set; }
        public Boolean IsInitial { get; set; }
        public string RootDomain { get; set; }
        public string Name { get; set; }
        public DomainStatus Status { get; set; }
        public bool IsOwned { get; set; }
        public string Owner { get; set; }
        public int Capabilities { get; set; }
        /// <summary>
        /// Nullable, unlike the plain int Capabilities, so a missing verification method can be
        /// told apart from 0.
        /// </summary>
        public int? VerificationMethod { get; set; }
        public string IssuerUri { get; set; }
        public string FederationBrandName { get; set; }
        public DomainOperation Operation { get; set; }
        public string RelyingPartiesIssuerUri { get; set; }

    }
}
