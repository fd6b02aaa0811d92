/*
 * Serializable request pairing a feature name with a proxy GUID string.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class ConnectorNotificationCheckMasterParam
    {
        public String Feature;
        public String ProxyGuid;
    }
}
