/*
 * Client certificate check options as bit flags. EnableRevocationCheck is zero, so it means no
 * flag is set, and HasFlag on it is always true.
 */
using System;

namespace TaldaNo.Connector.Core
{
    [Flags]
    public enum ClientCertCheckMode : uint
    {
        EnableRevocationCheck = 0,
        DisableCertRevocationCheck = 0x00000001,
        AlwaysUseCachedCrl = 0x00000002,
        EnableRevocationFreshnessTimeSetting = 0x00000004,
        DisableClientCertUsageCheck = 0x00010000,   // Disable ERROR_UNTRUSTED_USAGE
    }
}
