using System;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;

namespace TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory
{
    /// <summary>
    /// Base trust wrapper that resolves source and target domains and their SIDs lazily and caches
    /// each result.
    /// </summary>
    public class ADTrustRelation
    {
        // Fields
        protected ADForest m_sourceForest;
        private ADDomain m_source;
        private ADDomain m_target;
        private TrustRelationshipInformation m_trust;
        private SecurityIdentifier m_sourceSid;
        private SecurityIdentifier m_targetSid;

        // public properties
        /// <summary>
        /// Enum describing direction of the trust
        /// </summary>
       public TrustDirection  Direction
        {
            get
            {
                return m_trust.TrustDirection;
            }
        }

        /// <summary>
        /// True if this trust is transitive
        /// </summary>
        public bool IsTransitive
        {
            get
            {
                // Only External and Unknown are non-transitive; Kerberos counts as transitive.
                return IsTrustTransitive(m_trust.TrustType);
            }
        }

        // Name of source domain is always the DNS name of the domain where the trust resides. 

        /// <summary>
        /// Returns source domain
        /// </summary>
        public ADDomain SourceDomain
        {
            get
            {
                if (m_source == null)
                {
                    // Looks the source up by name in the source forest and caches it.
                    m_source = m_sourceForest.Domains[m_trust.SourceName];
                }
                return m_source;
            }
        }

        /// <summary>
        /// DNS domain in the source forest that participates in the trust
        /// </summary>
        public string SourceName
        {
            get
            {
                return m_trust.SourceName;
            }
        }

        /// <summary>
        /// SID of source domain
        /// </summary>
        public SecurityIdentifier SourceSid
        {
            get
            {
                if (m_sourceSid == null)
                {
                    m_sourceSid = (SecurityIdentifier)this.SourceDomain.DirectoryObject.Properties[AttributeType.ObjectSid];
                }
                return m_sourceSid;
            }
        }

        /// <summary>
        /// Returns target domain
        /// </summary>
        public ADDomain TargetDomain
        {
            get
            {
                string targetDomain = m_trust.TargetName;
                // First tries the source forest, for a target in the same forest; this reads
                // m_source directly and needs it set by the constructor.
                if ((m_target == null) &&
                    (m_trust.TrustType != System.DirectoryServices.ActiveDirectory.TrustType.Kerberos) &&
                    // target is in the same forest. One way outgoing trust, so lookup the name in source forest
                    (m_source.DirectoryService as ADForest).DomainNameMap.ContainsKey(targetDomain))
                {
                    m_target = m_sourceForest.DomainNameMap[targetDomain];
                }

                // Otherwise binds to the target's own forest and builds the domain from its DNS
                // name.
                if ((m_target == null) && (m_trust.TrustType != System.DirectoryServices.ActiveDirectory.TrustType.Kerberos))
                {
                    // the domain lives in a different forest, so need to fetch the corresponding forest
                    ADForest targetForest = this.GetTargetForest(targetDomain);

                    string ncName = "DC=" + targetDomain.Replace(".", ",DC=");
                    m_target = ADDomain.CreateInstance(targetForest,
                                                       ncName,
                                                       targetDomain);
                }
                return m_target;
            }
        }
        /// <summary>
        /// DNS name of trusted domain
        /// </summary>
        public string TargetName
        {
            get
            {
                return m_trust.TargetName;
            }
        }

        /// <summary>
        /// SID of the target domain
        /// </summary>
        public SecurityIdentifier TargetSid
        {
            get
            {
                // Reads the SID from the trustedDomain object in the source domain's System
                // container, which avoids binding to the target domain.
                if ((m_targetSid == null) && (m_trust.TrustType != System.DirectoryServices.ActiveDirectory.TrustType.Kerberos))
                {
                    //this is done only for forest trust for efficiency purpose
                    // need to find the trust object in the system container of the target domain
                    SearchFilter trustFilter = SearchFilter.And(SearchFilter.IsClass(ClassType.TrustedDomain),
                                                                SearchFilter.EqualityMatch(AttributeType.TrustPartner, m_trust.TargetName));

                    using (IDirectoryObjectCollection resultCollection = SourceDomain.SystemContainer.Find(System.DirectoryServices.SearchScope.OneLevel,
                                                                        trustFilter,
                                                                        AttributeType.SecurityIdentifier))
                    {
                        using (DirectoryObject trustObject = resultCollection.FirstOne())
                        {
                            // If no matching trust object exists, m_targetSid stays null and the
                            // fallback below binds to the target domain.
                            if (trustObject != null && trustObject.IsExists)
                            {
                                m_targetSid =
                                    (SecurityIdentifier)trustObject.Properties[AttributeType.SecurityIdentifier];
                            }
                        }
                    }
                }
                // Kerberos trusts never get a SID, so this returns null for them on every call.
                if (m_targetSid == null)
                {
                    // fall back case or not forest trust at all
                    if (m_trust.TrustType != System.DirectoryServices.ActiveDirectory.TrustType.Kerberos)
                        m_targetSid = (SecurityIdentifier)this.TargetDomain.DirectoryObject.Properties[AttributeType.ObjectSid];
                }
                return m_targetSid;
            }
        }

        /// <summary>
        /// Enum describing the actual trust type
        /// </summary>
        public TrustType TrustType
        {
            get
            {
                return m_trust.TrustType;
            }
        }

        /// <summary>
        /// Constructs the ADTrustRelation object from TrustRelationShip object
        /// </summary>
        /// <param name="trust">TrustRelationshipInformation object</param>
        /// <param name="domain">Domain which this object is linked to</param>
        internal ADTrustRelation(TrustRelationshipInformation trust, ADDomain domain)
        {
            m_source = domain;
            m_sourceForest = domain.DirectoryService as ADForest;
            m_trust = trust;
        }

        protected ADForest GetTargetForest(string domain)
        {
            // Reuses stored binding data for the naming context when the configuration has it.
            ADForest.ConfigurationImpl config = (m_sourceForest.Configuration as ADForest.ConfigurationImpl);
            string ncName = "DC=" + domain.Replace(".", ",DC=");
            ADForest.ADConfigurationData data = config[ncName];
            if (data == null)
            {
                // need to create the binding info now
                data = new TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory.ADForest.ADConfigurationData();
                data.Server = domain;
                data.NCName = ncName;
                // copy over the credential and passsword as the AD should be in the same domain
                if (!String.IsNullOrEmpty(config.DefaultConnection.Username))
                {
                    data.Username = config.DefaultConnection.GetDomainCredential();
                    data.Password = config.DefaultConnection.Password;
                }
            }

            // The new configuration shares the source cache.
            Configuration newConfig = new ADForest.ConfigurationImpl(data, config.Cache);
            return ADForest.CreateInstance(newConfig);
        }

        private static bool IsTrustTransitive(TrustType trust)
        {
            bool isTransitive = false;

            switch (trust)
            {
                case TrustType.TreeRoot:
                    isTransitive = true;
                    break;

                case TrustType.ParentChild:
                    isTransitive = true;
                    break;

                case TrustType.CrossLink:
                    isTransitive = true;
                    break;

                case TrustType.External:
                    isTransitive = false;
                    break;

                case TrustType.Forest:
                    isTransitive = true;
                    break;

                case TrustType.Kerberos:
                    isTransitive = true;
                    break;

                case TrustType.Unknown:
                    isTransitive = false;
                    break;

                default:
                    // Flags enum values added later in debug builds; release builds treat them as
                    // non-transitive.
                    System.Diagnostics.Debug.Assert(false, "New Trust Type?");
                    isTransitive = false;
                    break;
            }
            return isTransitive;
        }

    }
}
