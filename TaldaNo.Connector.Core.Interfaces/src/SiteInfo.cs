using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Represents information about a site.
    /// </summary>
    [Serializable]
    public class SiteInfo
    {
        /// <summary>
        /// The name of the site
        /// </summary>
        public string Name;

        /// <summary>
        /// The options set for the site
        /// </summary>
        public string Options;

        /// <summary>
        /// The list of servers in the site
        /// </summary>
        public List<ServerInfo> Servers;

        /// <summary>
        /// The list of link names that are associated with this site
        /// </summary>
        public List<string> LinkNames;

        /// <summary>
        /// The list of subnets associated with this site
        /// </summary>
        public List<SubnetInfo> Subnets;

        /// <summary>
        /// The list of bridgeheads for this site
        /// </summary>
        public List<BridgeheadServerInfo> BridgeheadServers;

        /// <summary>
        /// Any exception that occurred when gathering the information
        /// about this site.  This is important because information about 
        /// a site, such as the servers in that site, can be stored in more 
        /// than one conainter and may throw exceptions at various points.
        /// </summary>
        public string SiteException;
    }
}
