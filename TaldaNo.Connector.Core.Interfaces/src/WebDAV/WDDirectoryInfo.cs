/*
 * Extends WDFileSystemInfo into a node of a directory tree. Directories holds nested
 * WDDirectoryInfo nodes and Files holds WDFileInfo entries, and both start empty. DiskFreeSpace
 * stays null until set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    [Serializable]
    public class WDDirectoryInfo : WDFileSystemInfo
    {
        public WDDirectoryInfo()
        {
            Directories = new List<WDDirectoryInfo>();

            Files = new List<WDFileInfo>();
            
        }

        public List<WDDirectoryInfo> Directories { get; set; }

        public List<WDFileInfo> Files { get; set; }

        public DiskFreeSpace DiskFreeSpace { get; set; }
    }
}
