/*
 * Serializable description of one domain inside ForestInfo.Domains, with its mode, parent,
 * controller list and an exception text field.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class DomainInfo
    {
        public string Name;
        public Boolean WhiteListed;
        public string DomainMode;
        public string Parent;
        public List<ControllerInfo> Controllers;
        public string DomainException;
    }
}
