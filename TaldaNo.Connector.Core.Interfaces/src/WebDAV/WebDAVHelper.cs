/*
 * Derives a name-based UUID from a file path in the URL namespace, so the same path always yields
 * the same ETag.
 */
using System;
using System.IO;
using UUIDNext;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class WebDAVHelper
    {
        public static Guid GetFileETagGuid(string filePath)
        {
            return Uuid.NewNameBased(Uuid.Namespace.URL, filePath);
        }

        /// <summary>
        /// The ETag depends only on the path, so file content changes leave it unchanged.
        /// </summary>
        public static string GetFileETag(string filePath)
        {
            return Uuid.NewNameBased(Uuid.Namespace.URL, filePath).ToString();
        }
    }
}
