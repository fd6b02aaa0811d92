using System;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Thrown by a retried action to stop retrying at once; the policy rethrows the inner exception.
    /// </summary>
    public class RetryLimitExceededException : Exception
    {
        public RetryLimitExceededException()
            : base()
        {
        }

        public RetryLimitExceededException(string text)
            : base(text)
        {
        }

        public RetryLimitExceededException(string text, Exception inner)
            : base(text, inner)
        {
        }
    }
}
