using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Exception indicates the requested property does not exist on the instance of the object.
    /// </summary>
    [Serializable]
    public class RequestedAttributeNotExist : TrinidadException
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of the RequestedAttributeNotExist class.
        /// </summary>
        public RequestedAttributeNotExist()
            : base()
        {
        }

        /// <summary>
        /// Creates an instance of the RequestedAttributeNotExist class.
        /// </summary>
        /// <param name="message">Message describe the reason for this exception.</param>
        public RequestedAttributeNotExist(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates an instance of the RequestedAttributeNotExist class.
        /// </summary>
        /// <param name="message">Message describe the reason for this exception.</param>
        /// <param name="inner">A reference to an inner exception that has triggered failure of the operation in process.</param>
        public RequestedAttributeNotExist(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserializes an instance of the RequestedAttributeNotExist class from the specified SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">An instance of the object that holds persisted data to construct new instance of the RequestedAttributeNotExist class.</param>
        /// <param name="context">The source of the serialized exception.</param>
        protected RequestedAttributeNotExist(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
