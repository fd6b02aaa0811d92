/*
 * Serializable description of one domain controller, listed in DomainInfo.Controllers. IsOnline is
 * nullable, so "not determined" differs from false.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class ControllerInfo
    {
        public string Name;
        public Boolean WhiteListed;
        public string IPAddress;
        public string SiteName;
        public string Roles;
        public string OSVersion;
        public Boolean GC;
        public DateTime CurrentTime;
        public string ControllerException;
        public Boolean? IsOnline;
    }
}
