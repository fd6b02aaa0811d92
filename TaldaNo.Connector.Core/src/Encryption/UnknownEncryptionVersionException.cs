/*
 * Its own exception type, derived from ApplicationException, so catch blocks can match this case
 * by type rather than by message text.
 */
using System;

namespace TaldaNo.Connector.Core.Encryption
{
    public class UnknownEncryptionVersionException : ApplicationException
    {
        public UnknownEncryptionVersionException()
            : base()
        {
        }

        public UnknownEncryptionVersionException(string text)
            : base(text)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public UnknownEncryptionVersionException(string text, Exception inner)
            : base(text, inner)
        {
        }
    }
}
