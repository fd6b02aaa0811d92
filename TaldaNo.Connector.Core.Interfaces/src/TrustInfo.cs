using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Represents information about a trust
    /// </summary>
    [Serializable]
    public class TrustInfo
    {
        /// <summary>
        /// The name of the source domain
        /// </summary>
        public string SourceName;

        /// <summary>
        /// The name of the target domain
        /// </summary>
        public string TargetName;

        /// <summary>
        /// The trust direction
        /// </summary>
        public string TrustDirection;

        /// <summary>
        /// The trust type
        /// </summary>
        public string TrustType;
    }
}
