/*
 * Serializable site link: its name, integer cost, replication interval as text and the names of
 * the linked sites.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class LinkInfo
    {
        public string Name;
        public int Cost;
        public string ReplicationInterval;
        public List<string> SiteNames;
    }
}
