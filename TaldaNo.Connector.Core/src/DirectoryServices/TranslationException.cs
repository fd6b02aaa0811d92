using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Thrown when a name cannot be translated from one format to another (DsCrackNames failed or returned a failure status).
    /// </summary>
    [Serializable]
    public class TranslationException : TrinidadException
    {
        public TranslationException(string message) : base(message) { }

        protected TranslationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
