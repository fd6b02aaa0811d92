using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    /// <summary>
    /// Base for WDFileInfo and WDDirectoryInfo. Each local and UTC time pair is set separately, and
    /// nothing here keeps the two in step. Unset times stay DateTime.MinValue, and unset Attributes
    /// has no flags.
    /// </summary>
    [Serializable]
    public class WDFileSystemInfo
    {
        public WDFileSystemInfo()
        {
            // Only PropertyValues is created here. Locks stays null until assigned, so check it
            // before iterating.
            PropertyValues = new List<PropertyValue>();
        }

        public string OriginalPath { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public FileAttributes Attributes { get; set; }

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        /// <value>The creation time.</value>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the creation time UTC.
        /// </summary>
        /// <value>The creation time UTC.</value>
        public DateTime CreationTimeUtc { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="WDFileSystemInfo"/> exists.
        /// </summary>
        /// <value><c>true</c> if exists; otherwise, <c>false</c>.</value>
        public bool Exists { get; set; }

        /// <summary>
        /// Gets or sets the extension.
        /// </summary>
        /// <value>The extension.</value>
        public string Extension { get; set; }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>The full name.</value>
        public virtual string FullName { get; set; }

        /// <summary>
        /// Gets or sets the last access time.
        /// </summary>
        /// <value>The last access time.</value>
        public DateTime LastAccessTime { get; set; }

        /// <summary>
        /// Gets or sets the last access time UTC.
        /// </summary>
        /// <value>The last access time UTC.</value>
        public DateTime LastAccessTimeUtc { get; set; }

        /// <summary>
        /// Gets or sets the last write time.
        /// </summary>
        /// <value>The last write time.</value>
        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// Gets or sets the last write time UTC.
        /// </summary>
        /// <value>The last write time UTC.</value>
        public DateTime LastWriteTimeUtc { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        public List<PropertyValue> PropertyValues { get; set; }

        public List<DateLockInfo> Locks { get; set; }
    }
}
