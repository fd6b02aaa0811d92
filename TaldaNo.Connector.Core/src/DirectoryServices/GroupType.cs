/*
 * Group type bit flags. The security-enabled bit is the int sign bit, hence unchecked and
 * negative, and it can be ORed with the other bits.
 */
using System;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    [Flags]
    public enum GroupType : int
    {
        ADS_GROUP_TYPE_SECURITY_ENABLED = unchecked((int)0x80000000),
        NONE = 0x00000000,
        BUILTIN = 0x00000001,
        ADS_GROUP_TYPE_GLOBAL_GROUP = 0x00000002,
        ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP = 0x00000004,
        ADS_GROUP_TYPE_UNIVERSAL_GROUP = 0x00000008
    }
}
