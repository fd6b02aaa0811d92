using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Exception that indicates the requested operation could not be performed because of an underline problem, including such conditions as the operation was master ship operation and was performed on a read only directory service.
    /// </summary>
    [Serializable]
    public class OperationsErrorException : TrinidadException
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of the OperationsErrorException class.
        /// </summary>
        public OperationsErrorException()
            : base()
        {
        }

        /// <summary>
        /// Creates an instance of the OperationsErrorException class.
        /// </summary>
        /// <param name="message">Message describe the reason for this exception.</param>
        public OperationsErrorException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates an instance of the OperationsErrorException class.
        /// </summary>
        /// <param name="message">Message describe the reason for this exception.</param>
        /// <param name="inner">A reference to an inner exception that has triggered failure of the operation in process.</param>
        public OperationsErrorException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserializes an instance of the OperationsErrorException class from the specified SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">An instance of the object that holds persisted data to construct new instance of the OperationsErrorException class.</param>
        /// <param name="context">The source of the serialized exception.</param>
        protected OperationsErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

    }
}
