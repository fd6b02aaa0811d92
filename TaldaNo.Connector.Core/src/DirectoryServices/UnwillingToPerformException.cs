using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Thrown when the directory server is unwilling to perform the requested operation.
    /// </summary>
    [Serializable]
    public class UnwillingToPerformException : TrinidadException
    {
        public UnwillingToPerformException(string message, Exception inner) : base(message, inner) { }

        protected UnwillingToPerformException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
