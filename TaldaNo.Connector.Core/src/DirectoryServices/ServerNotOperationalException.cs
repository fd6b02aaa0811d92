using System;
using System.Security.Principal;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Exception thrown when an operation could not complete because the DomainController or the Domain is either not available or not in an operational state.
    /// </summary>
    [Serializable]
    public class ServerNotOperationalException : TrinidadException
    {
        #region Properties

        /// <summary>
        /// Represents the name of domain that could not be contacted.
        /// </summary>
        /// <remarks>In some scenario, this property could be null.</remarks>
        public string DomainName
        {
            // Not set by any constructor and not restored on deserialization. It stays null unless
            // assigned after construction.
            get;
            set;
        }

        /// <summary>
        /// Represents the identification of domain that could not be contacted.
        /// </summary>
        /// <remarks>In some scenario, this property could be null.</remarks>
        public SecurityIdentifier DomainSid
        {
            // Like DomainName, set only through this setter and null otherwise, including after
            // deserialization.
            get;
            set;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Create an instance of the ServerNotOperationalException class.
        /// </summary>
        public ServerNotOperationalException()
            : base()
        {
        }
        /// <summary>
        /// Create an instance of the ServerNotOperationalException class.
        /// </summary>
        /// <param name="message">A message field describes why this exception is thrown.</param>
        public ServerNotOperationalException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Create an instance of the ServerNotOperationalException class.
        /// </summary>
        /// <param name="message">A message field describes why this exception is thrown.</param>
        /// <param name="inner">An instance of an exception inherits from Exception that has triggered the failure of the workflow in process.</param>
        public ServerNotOperationalException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialize the instance of the exception.
        /// </summary>
        /// <param name="info">Contains all the data necessary to profile serialization object.</param>
        /// <param name="context">Describe the source, destination, and exception context for serialization.</param>
        protected ServerNotOperationalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
