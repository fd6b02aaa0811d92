/*
 * A distinct exception type over ApplicationException that adds no state beyond the message and
 * inner exception it passes to the base.
 */
using System;

namespace TaldaNo.Connector.Core.Encryption
{
    public class InvalidEncryptionKeyIdException : ApplicationException
    {
        public InvalidEncryptionKeyIdException()
            : base()
        {
        }

        public InvalidEncryptionKeyIdException(string text)
            : base(text)
        {
        }

        /// <summary>
        /// Wraps a lower-level failure, which stays reachable through InnerException.
        /// </summary>
        public InvalidEncryptionKeyIdException(string text, Exception inner)
            : base(text, inner)
        {
        }
    }
}
