using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Thrown when a directory object's class cannot be mapped to a known class type.
    /// </summary>
    [Serializable]
    public class UnknownClassException : TrinidadException
    {
        public UnknownClassException() : base() { }

        protected UnknownClassException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
