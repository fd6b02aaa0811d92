/*
 * Serializable pair of a server name and its IP address string.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class BridgeheadServerInfo
    {
        public string Name;
        public string IPAddress;
    }
}
