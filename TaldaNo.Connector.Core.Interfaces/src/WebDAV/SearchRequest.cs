/*
 * Bundles a search's path strings and searchString with a SearchOptions object holding two
 * independent flags; options stays null unless a caller sets it.
 */
namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class SearchRequest
    {
        public string DirPath { get; set; }
        public string FileSystemInfoFullName { get; set; }
        public string Path { get; set; }
        public string searchString { get; set; }
        public SearchOptions options { get; set; }
    }
    public class SearchOptions
    {
        public bool SearchContent { get; set; }
        public bool SearchName { get; set; }
    }
}
