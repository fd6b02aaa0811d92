/*
 * Serializable settings passed to IProxySignalR.SetSignalRSettings, holding certificate bytes, an
 * enable flag, hub names and two send-mode flags.
 */
using System;
using System.Collections.Generic;


namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class SignalRSettings
    {
        public byte[] SignalRClientCertificate { get; set; }
        public bool SignalRClientEnabled { get; set; }
        public List<string> SignalRClientHubList { get; set; }
        public bool SyncSend { get; set; }
        public bool UseDualHubs { get; set; }
    }
}
