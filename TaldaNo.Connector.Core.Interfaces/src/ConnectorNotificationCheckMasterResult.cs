/*
 * Serializable boolean flags that answer a master check: master and first-master status, store
 * clearing, which object kinds to search, and done and startup markers. All of them default to
 * false.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class ConnectorNotificationCheckMasterResult
    {
        public Boolean IsMaster;
        public Boolean ClearStore;
        public Boolean IsFirstMaster;
        public Boolean ShouldSearchComputerAccount;
        public Boolean ShouldSearchDistributionGroup;
        public Boolean ShouldSearchDomainLocalGroup;
        public Boolean ShouldSearchNotifiablePerson;
        public Boolean Done;
        public Boolean IsConnectorStartup;
    }
}
