/*
 * Describes one folder by Guid ids, a name and paths, with its WDDirectoryInfo contents. HasError
 * and ErrorMessage report a failure instead of data.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class GetFolderModel
    {
        public Guid itemId { get; set; }

        public Guid parentId { get; set; }

        public string name { get; set; }

        public string path { get; set; }

        public WDDirectoryInfo folder { get; set; }

        public bool HasError { get; set; }

        public string ErrorMessage { get; set; }

        public string DiskPath { get; set; }

    }
}
