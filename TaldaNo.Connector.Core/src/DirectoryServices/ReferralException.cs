using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Exception thrown when the operation could not be completed when an invalid DN is used, where the specified DN itself is a referral object, or an object that cannot be located exists as a parent higher in the DN tree.
    /// </summary>
    [Serializable]
    public class ReferralException : TrinidadException
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of the ReferralException class.
        /// </summary>
        public ReferralException()
            : base()
        {
        }

        /// <summary>
        /// Creates an instance of the ReferralException class.
        /// </summary>
        /// <param name="message">Message describe the reason for this exception.</param>
        public ReferralException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates an instance of the ReferralException class.
        /// </summary>
        /// <param name="message">Message describe the reason for this exception.</param>
        /// <param name="inner">A reference to an inner exception that has triggered failure of the operation in process.</param>
        public ReferralException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserializes an instance of the ReferralException class from the specified SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">An instance of the object that holds persisted data to construct new instance of the ReferralException class.</param>
        /// <param name="context">The source of the serialized exception.</param>
        protected ReferralException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
