/*
 * A separate exception type, so callers can catch this failure apart from other
 * ApplicationException cases.
 */
using System;

namespace TaldaNo.Connector.Core.Encryption
{
    public class InvalidEncryptionSignatureException : ApplicationException
    {
        /// <summary>
        /// With no text, the base class supplies its own default message.
        /// </summary>
        public InvalidEncryptionSignatureException()
            : base()
        {
        }

        /// <summary>
        /// Message-only form, so InnerException stays null.
        /// </summary>
        public InvalidEncryptionSignatureException(string text)
            : base(text)
        {
        }

        public InvalidEncryptionSignatureException(string text, Exception inner)
            : base(text, inner)
        {
        }
    }
}
