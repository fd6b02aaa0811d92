using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Exception thrown when the password value is not meet the policy settings on the domain.
    /// </summary>
    [Serializable]
    public class PasswordNotMeetPolicyRequirementException : TrinidadException
    {

        #region Constructors

        /// <summary>
        /// Create an instance of the class.
        /// </summary>
        public PasswordNotMeetPolicyRequirementException()
            : base()
        {
        }

        /// <summary>
        /// Create an instance of the class.
        /// </summary>
        /// <param name="message">Exception message state the reason why exception is thrown.</param>
        public PasswordNotMeetPolicyRequirementException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Create an instance of the class.
        /// </summary>
        /// <param name="message">Exception message state the reason why exception is thrown.</param>
        /// <param name="inner">An instance of an exception inherits from the Exception class.</param>
        public PasswordNotMeetPolicyRequirementException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialize the instance of this class.
        /// </summary>
        /// <param name="info">Contains all the data necessary to profile serialization object.</param>
        /// <param name="context">Describe the source, destination, and exception context for serialization.</param>
        protected PasswordNotMeetPolicyRequirementException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
