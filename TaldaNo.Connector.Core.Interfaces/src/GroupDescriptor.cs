/*
 * Serializable group identity: principal name, object GUID and SID string.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class GroupDescriptor
    {
        public string UserPrincipalName;
        public Guid ObjectGuid;
        public string ObjectSid;
    }
}
