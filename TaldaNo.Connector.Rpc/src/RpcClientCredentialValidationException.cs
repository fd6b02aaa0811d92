/*
 * Exception for a failed RPC client credential check; each constructor passes the caller's message
 * through unchanged, with no template applied.
 */
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Rpc
{
    [Serializable]
    public class RpcClientCredentialValidationException : Exception
    {
        public RpcClientCredentialValidationException() { }
        public RpcClientCredentialValidationException(string message) : base(message) { }
        public RpcClientCredentialValidationException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Rebuilds the exception from serialized data, the constructor that serialization of a
        /// Serializable exception calls.
        /// </summary>
        protected RpcClientCredentialValidationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
