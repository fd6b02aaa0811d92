using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Thrown when the directory rejects the supplied credentials (logon failure).
    /// </summary>
    [Serializable]
    public class AuthenticationException : TrinidadException
    {
        public AuthenticationException(string message, Exception inner) : base(message, inner) { }

        protected AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
