/*
 * Describes one file or folder entry as flat settable properties: identity and naming, sizes,
 * three timestamps, path and parent path, and flags such as IsFolder, IsHidden, IsReadOnly and
 * Exists.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class WDFileFolderItem
    {
        public string ID { get; set; }

        public string Name { get; set; }
        
        public string Icon { get; set; }

        /// <summary>
        /// Size and SizeOnDisk are set independently, and nothing here derives any value from
        /// another, so callers must keep the values consistent.
        /// </summary>
        public long Size { get; set; }

        public string Type { get; set; }

        public DateTime DateModified { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime DateAccessed { get; set; }

        public bool IsEmpty { get; set; }

        public string Path { get; set; }

        public string ParentPath { get; set; }

        public string Extention { get; set; }

        public bool IsFolder { get; set; }

        public string Contains { get; set; }

        public long SizeOnDisk { get; set; }

        public bool IsHidden { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsImage { get; set; }

        public bool Exists { get; set; }
    }
}
