using System;
using System.IO;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class WebDAVHelper
    {
        public static Guid GetFileETagGuid(string filePath)
        {
            return GuidUtility.Create(GuidUtility.UrlNamespace, filePath);
        }

        public static string GetFileETag(string filePath)
        {
            // Returns the string form of GetFileETagGuid for the same path.
            return GuidUtility.Create(GuidUtility.UrlNamespace, filePath).ToString();
        }
    }
}
