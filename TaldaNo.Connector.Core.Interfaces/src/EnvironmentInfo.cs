/*
 * Serializable snapshot of the directory environment: timestamps, the current user domain, forest,
 * domain and site, machine and service identifiers, and a ForestInfo list that nests domains and
 * controllers.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class EnvironmentInfo
    {
        public DateTime CurrentDtUtc;
        public Int64 MsSpentForDiscovery;
        public string CurrentUserDomain;
        public string CurrentForest;
        public string CurrentDomain;
        public string CurrentSite;
        public string MachineSid;
        public Boolean Joined;
        public string DirectoryServiceUuid;
        public string ProxyUuid;
        public DateTime CloudReceiptTimestampUtc;
        public List<ForestInfo> Forests;
        /// <summary>
        /// Stored as its own flag, so nothing in this class derives it from the nested
        /// ControllerInfo entries.
        /// </summary>
        public Boolean HasOnlineWhitelistedController;
        public string EnvironmentInfoException;
    }
}
