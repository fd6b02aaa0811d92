/*
 * Declares a serializable exception type deriving from TrinidadException; each constructor passes
 * its arguments unchanged to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    [Serializable()]
    public class AdminLimitException : TrinidadException
    {
        public AdminLimitException() : base() { }

        public AdminLimitException(string message) : base(message) { }

        public AdminLimitException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// The serialization runtime calls this constructor to rebuild the exception from
        /// SerializationInfo, so its signature must stay as it is.
        /// </summary>
        protected AdminLimitException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
