/*
 * Serializable lookup request: a request id, the key type, the keys to resolve and a
 * foreign-principal expansion flag.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class GetDirectoryObjectsParam
    {
        public string RequestId;
        public ObjectKeyType KeyType;
        public Boolean ExpandForeignSecurityPrincipal;
        public List<string> ObjectKeys;
    }
}
