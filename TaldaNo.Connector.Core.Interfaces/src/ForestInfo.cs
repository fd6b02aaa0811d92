/*
 * Serializable description of a forest: its mode, root domain, and lists of trusts, domains, sites
 * and links. It forms the middle level between EnvironmentInfo and DomainInfo.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class ForestInfo
    {
        public string Name;
        public Boolean IsCurrentForest;
        public string ForestMode;
        public string RootDomainName;
        public List<TrustInfo> ForestTrusts;
        public List<DomainInfo> Domains;
        public List<SiteInfo> Sites;
        public List<LinkInfo> Links;
        public string ForestException;
    }
}
