/*
 * Serializable record naming one directory user by principal name, object GUID, SID string and
 * distinguished name.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class ADUserDescriptor
    {
        public string UserPrincipalName;
        public Guid ObjectGuid;
        public string ObjectSid;
        public string DistinguishedName;

    }
}
