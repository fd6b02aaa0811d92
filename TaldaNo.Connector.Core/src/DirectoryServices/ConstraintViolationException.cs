using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Thrown when the requested change violates a constraint of the directory.
    /// </summary>
    [Serializable]
    public class ConstraintViolationException : TrinidadException
    {
        public ConstraintViolationException(string message, Exception inner) : base(message, inner) { }

        protected ConstraintViolationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
