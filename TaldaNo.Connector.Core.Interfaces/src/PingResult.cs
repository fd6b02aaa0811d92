/*
 * Sealed serializable pair of flags: online state and whether ping is enabled.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public sealed class PingResult
    {

        public bool IsOnline { get; set; }

        public bool IsPingEnabled { get; set; }
    }
}
