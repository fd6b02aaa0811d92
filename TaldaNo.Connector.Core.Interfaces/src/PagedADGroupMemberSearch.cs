/*
 * Serializable state of a paged group-member search: group DN and GUID, page size, proxy and
 * search ids, and a Continues flag.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class PagedADGroupMemberSearch
    {
        public Boolean Continues { get; set; }
        public string GroupDn { get; set; }
        public string GroupGuid { get; set; }
        public int PageSize { get; set; }
        public string ProxyId { get; set; }
        public string SearchId { get; set; }
    }
}
