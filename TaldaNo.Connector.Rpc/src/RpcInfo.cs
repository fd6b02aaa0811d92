/*
 * Holds the metadata that goes with one RPC call as a serializable property bag. It records who is
 * calling (display name, Windows identity name and SID, user data source, SID), where the call
 * comes from (IP, host name, on-prem flag), what is being called (type full name, short method
 * name, transaction id), and how it runs (timeout, fire-and-forget). The string constants are key
 * names that share the "call_ctx" prefix.
 */
using System;

namespace TaldaNo.Connector.Rpc
{
    [Serializable]
    public class RpcInfo
    {
        public const string CALL_CONTEXT = "call_ctx";
        public const string CALL_CONTEXT_USERDESC = "call_ctx_userdesc";
        public const string CALL_CONTEXT_USERNAME = "call_ctx_username";
        public const string CALL_CONTEXT_DSNAME = "call_ctx_dsname";
        public const string CALL_CONTEXT_SID = "call_ctx_sid";
        public const string CALL_CONTEXT_FROMIP = "call_ctx_fromip";
        public const string CALL_CONTEXT_ONPREM = "call_ctx_onprem";
        public const string CALL_CONTEXT_HOSTNAME = "call_ctx_hostname";
        public const string CALL_CONTEXT_OPTIMEOUT_SEC = "call_ctx_optimeoutsec";

        [NonSerialized]
        public const int CURRENT_CLIENT_VERSION = 2;

        public bool FireAndForget { get; set; }
        public string FromIP { get; set; }
        public string HostName { get; set; }
        public string MethodShortName { get; set; }
        public bool OnPrem { get; set; }
        /// <summary>
        /// Seconds, as the name says. The class applies no range check, so 0 or a negative value is
        /// stored unchanged.
        /// </summary>
        public int OperationTimeoutSeconds { get; set; }
        /// <summary>
        /// A plain settable value. Nothing in this class copies CURRENT_CLIENT_VERSION into it, so
        /// it stays 0 unless the sender assigns it.
        /// </summary>
        public int RpcClientVersion { get; set; }
        public string SID { get; set; }
        public string TxId { get; set; }
        public string TypeFullName { get; set; }
        public string UserDisplayName { get; set; }
        public string UserDS { get; set; }
        public string WindowsIdentityName { get; set; }
        public string WindowsIdentitySid { get; set; }
    }
}
