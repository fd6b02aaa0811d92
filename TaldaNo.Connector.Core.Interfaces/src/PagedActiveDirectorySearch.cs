using System;
using System.DirectoryServices;

namespace TaldaNo.Connector.Core.Interfaces {
    [Serializable()]
    public class PagedActiveDirectorySearch {
        /// <summary>
        /// Properties to fetch from the search result. If Attributes.Length == 0, than all properties will be fetched.
        /// </summary>
        public string[] Attributes { get; set; }

        /// <summary>
        /// Base distinguished name of a directory object to begin the search in. Searches in the same partition where 'Base' resides in, can only begin from the 'Base' itself.
        /// If Base is to be changed, a new search object should be created.
        /// </summary>
        public string Base { get; set; }

        /// <summary>
        /// Resume point of the next page.
        /// </summary>
        public int ContinueAt { get; set; }

        /// <summary>
        /// Set initial to 'false', UpStream would set 'true' or 'false'. and limit DownStream setting the 'Initial' search to be non-continuous.
        /// </summary>
        public Boolean Continues { get; set; }

        /// <summary>
        /// Filter string for the directory search.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// If greater than 1, ActiveDirectorySearch should subject the search to a paged search, otherwise (equals to 1) assume a normal search.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Identifies the proxy that runs the search.
        /// </summary>
        public string ProxyId { get; set; }

        /// <summary>
        /// Whether we should search the global catalog server pool. Potentially useful when searching within a forest.
        /// </summary>
        public Boolean SearchGCOnly { get; set; }

        /// <summary>
        /// Unique identifier of the search object.
        /// </summary>
        public Guid SearchId { get; set; }

        /// <summary>
        /// Nullable, so a search with no scope set can be told apart from one with an explicit
        /// scope.
        /// </summary>
        public SearchScope? SearchScope { get; set; }

        /// <summary>
        /// When true, the search also asks for tombstoned objects.
        /// </summary>
        public Boolean Tombstone { get; set; }
    }
}
