using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Thrown when the requested directory object, or the domain that should hold it, does not exist.
    /// </summary>
    [Serializable]
    public class ObjectNotFoundException : TrinidadException
    {
        public ObjectNotFoundException(string message) : base(message) { }

        public ObjectNotFoundException(string message, Exception inner) : base(message, inner) { }

        protected ObjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
