/*
 * Combinable option bits, one per member in bits 0 to 2, with None as zero.
 */
using System;

namespace TaldaNo.Connector.Core
{
    [Flags]
    public enum DefaultFlags : uint
    {
        None = 0,
        UseDsMapper = 0x00000001,        // Use DS 1-to-1 mapping
        NegotiateClientCert = 0x00000002,
        NoRawFilter = 0x00000004,
    }
}
