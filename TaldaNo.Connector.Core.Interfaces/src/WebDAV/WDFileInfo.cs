using System;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    /// <summary>
    /// Length and TotalContentLength are separate values; nothing here keeps them equal.
    /// </summary>
    [Serializable]
    public class WDFileInfo : WDFileSystemInfo
    {
        /// <summary>
        /// Length of the file
        /// </summary>
        public long Length { get; set; }

        /// <summary>
        /// Entity tag of the file
        /// </summary>
        public string Etag { get; set; }

        /// <summary>
        /// Total content length of the file
        /// </summary>
        public long TotalContentLength { get; set; }
    }
}
