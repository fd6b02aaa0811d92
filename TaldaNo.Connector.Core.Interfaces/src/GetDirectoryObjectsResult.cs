/*
 * Inherits the request fields and adds string-keyed maps of found entries and of errors.
 */
using System;
using System.Collections.Generic;


namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class GetDirectoryObjectsResult : GetDirectoryObjectsParam
    {
        public Dictionary<String, SerializedDirectoryEntry> Map;
        public Dictionary<String, GetDirectoryObjectErrorInfo> Errors;
    }
}
