using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Represents information about a server.
    /// </summary>
    [Serializable]
    public class ServerInfo
    {
        /// <summary>
        /// Name of the server
        /// </summary>
        public string Name;
        /// <summary>
        /// IPAddress of the server
        /// </summary>
        public string IPAddress;
        /// <summary>
        /// The site of the server
        /// </summary>
        public string SiteName;
    }
}
