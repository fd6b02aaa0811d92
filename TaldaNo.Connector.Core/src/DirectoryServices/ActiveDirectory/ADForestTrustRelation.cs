/*
 * Exposes the domains of a trusted forest, looked up by DNS name or by SID. InitMap fills both
 * maps together on first use; for non-Kerberos trusts it turns each trusted domain's DNS name into
 * a DC= path and creates an ADDomain bound to TargetForest. TargetForest is resolved once through
 * the base class GetTargetForest and then cached. Domains hands out a late-binding view that reads
 * the name map, so creating the view does not build the maps.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;

namespace TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory
{
    public sealed class ADForestTrustRelation : ADTrustRelation
    {

        // Fields
        private ADForest m_target = null;
        private ForestTrustRelationshipInformation m_trust;
        private Dictionary<string, ADDomain> m_mapName;
        private Dictionary<SecurityIdentifier, ADDomain> m_mapSid;

        // internal properties
        internal IDictionary<string, ADDomain> DomainNameMap
        {
            get
            {
                // InitMap assigns both maps, so the name map being null means neither map exists
                // yet.
                if (m_mapName == null)
                {
                    lock (this)
                    {
                        this.InitMap();
                    }
                }
                return m_mapName;
            }
        }

        // public properrties
        public IDictionary<string, ADDomain> Domains
        {
            get
            {
                // A new view is made on each call; it holds no copy and reads DomainNameMap, so it
                // reflects the maps once they are built.
                return new ADForestTrustDomainMap(this);
            }
        }
        internal IDictionary<SecurityIdentifier, ADDomain> DomainSidMap
        {
            get
            {
                if (m_mapSid == null)
                {
                    lock (this)
                    {
                        this.InitMap();
                    }
                }
                return m_mapSid;
            }
        }

        // Properties
        private ADDomain SourceDomain
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns source forest
        /// </summary>
        public ADForest SourceForest
        {
            get
            {
                // This is the base class's protected field, overwritten by this constructor with
                // the forest that was passed in.
                return m_sourceForest;
            }
        }
        private ADDomain TargetDomain
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the target forest
        /// </summary>
        public ADForest TargetForest
        {
            get
            {
                // even for one-way trust, we still instantiate the target
                if ( (m_target == null) &&
                     ( m_trust.TrustType != System.DirectoryServices.ActiveDirectory.TrustType.Kerberos ) )
                { // onlhy foret trust has target forest
                    m_target = this.GetTargetForest(m_trust.TargetName);
                }
                return m_target;
            }
        }


        /// <summary>
        /// Constructs ADForestTrustRelation object from ForestTrustRelationshipInformation
        /// </summary>
        /// <param name="trust">ForestTrustRelationshipInformation object</param>
        /// <param name="forest">The forest originating this trust</param>
        internal ADForestTrustRelation(ForestTrustRelationshipInformation trust,
                                       ADForest forest) : base(trust, forest.ConnectedDomain)
        {
            m_trust = trust;
            m_sourceForest = forest;
        }

        private void InitMap()
        {
            // Ignoring case lets "Child.Corp.Local" and "child.corp.local" find the same domain.
            m_mapName = new Dictionary<string, ADDomain>(StringComparer.OrdinalIgnoreCase);
            m_mapSid = new Dictionary<SecurityIdentifier, ADDomain>();

            // up-level trust has no domain information
            if (m_trust.TrustType != System.DirectoryServices.ActiveDirectory.TrustType.Kerberos)
            {
                foreach (ForestTrustDomainInformation domainInfo in m_trust.TrustedDomainInformation)
                {
                    // For example, "child.corp.local" becomes "DC=child,DC=corp,DC=local".
                    string domainName = "DC=" + domainInfo.DnsName.Replace(".", ",DC=");

                    // TargetForest is cached after the first domain, so every domain shares one
                    // forest instance.
                    ADDomain domain = ADDomain.CreateInstance(TargetForest,
                                                             domainName,
                                                             domainInfo.DnsName);

                    // Add throws if a DNS name (compared without case) or a SID appears twice.
                    m_mapName.Add(domainInfo.DnsName, domain);
                    // DomainSid is the domain's SID as a string, which is parsed here.
                    m_mapSid.Add(new SecurityIdentifier(domainInfo.DomainSid), domain);
                }
            }
        }

        /// <summary>
        /// Answers key enumeration, lookups and membership tests from the parent's name map.
        /// </summary>
        private class ADForestTrustDomainMap : LateBindingDictionary<string,ADDomain>
        {
            ADForestTrustRelation m_trust;

            public ADForestTrustDomainMap(ADForestTrustRelation trust)
            {
                m_trust = trust;
            }
            protected override IEnumerator GetKeysEnumerator()
            {
                return m_trust.DomainNameMap.Keys.GetEnumerator();
            }
            protected override ADDomain GetValue(string key)
            {
                return m_trust.DomainNameMap[key];
            }

            protected override bool IsValidKey(string key)
            {
                return m_trust.DomainNameMap.ContainsKey(key);
            }
        }
    }
}
