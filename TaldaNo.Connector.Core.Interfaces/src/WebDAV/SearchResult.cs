/*
 * Holds result strings, an int ErrorCode and a HasError flag; unrelated to
 * System.DirectoryServices.SearchResult.
 */
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class SearchResult
    {
        public IEnumerable<string> Result { get; set; }
        public int ErrorCode { get; set; }
        public bool HasError { get; set; }
    }
}
