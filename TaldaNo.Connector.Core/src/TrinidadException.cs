using System;
using System.Runtime.Serialization;
using System.Threading;

namespace TaldaNo.Connector.Core
{
    [Serializable()]
    public class TrinidadException : Exception
    {
        public TrinidadException() : base() { }

        public TrinidadException(string message) : base(message) { }

        public TrinidadException(string message, Exception inner) : base(message, inner) { }

        protected TrinidadException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Rethrows the exceptions that end a thread or the process, so that code which swallows
        /// errors never swallows these.
        /// </summary>
        public static void RethrowTerminationException(Exception ex)
        {
            if (ex is ThreadAbortException || ex is OutOfMemoryException || ex is StackOverflowException)
            {
                throw ex;
            }
        }
    }
}
