using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Thrown when a client context cannot be bound to a user (unrecognized impersonation or an unresolvable user).
    /// </summary>
    [Serializable]
    public class ClientContextBindingException : TrinidadException
    {
        public ClientContextBindingException(string message) : base(message) { }

        public ClientContextBindingException(string message, Exception inner) : base(message, inner) { }

        protected ClientContextBindingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
