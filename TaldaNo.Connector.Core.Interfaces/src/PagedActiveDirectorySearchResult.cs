/*
 * Returns the paged search state together with the serialized entries it found.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class PagedActiveDirectorySearchResult : PagedActiveDirectorySearch {
        public List<SerializedDirectoryEntry> Results { get; set; }
    }
}
