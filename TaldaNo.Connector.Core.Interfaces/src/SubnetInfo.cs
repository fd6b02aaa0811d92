using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Represets information about a subnet
    /// </summary>
    [Serializable]
    public class SubnetInfo
    {
        /// <summary>
        /// The name of the subnet
        /// </summary>
        public string Name;
        /// <summary>
        /// The physical location of the subnet
        /// </summary>
        public string Location;
        /// <summary>
        /// The site that this subnet is associated with
        /// </summary>
        public string SiteName;
    }
}
