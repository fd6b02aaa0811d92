/*
 * Wraps an exception for an RPC host as a message, stack trace and UTC timestamp, with every
 * constructor chaining to the parameterless one that sets the timestamp. The original exception is
 * kept only when its runtime type declares a serialization constructor, and ToString then prefers
 * that exception's own text.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Rpc
{
    [Serializable]
    public class RpcHostSerializedException
    {
        public Exception InnerException { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }

        public DateTime TimeStamp { get; set; }

        private static readonly Type[] s_serialzationCtorTypes;

        static RpcHostSerializedException()
        {
            s_serialzationCtorTypes = new[]
                {
                    typeof(SerializationInfo),
                    typeof(StreamingContext)
                };
        }

        public RpcHostSerializedException()
        {
            TimeStamp = DateTime.UtcNow;
        }

        public RpcHostSerializedException(String message) : this()
        {
            Message = message;
        }

        /// <summary>
        /// ex must not be null, because the chained call reads ex.Message before the check below;
        /// the stack trace is copied even when the exception itself is dropped.
        /// </summary>
        public RpcHostSerializedException(Exception ex) : this(ex.Message)
        {
            if (IsSerialableException(ex))
            {
                InnerException = ex;
            }

            StackTrace = ex.StackTrace;
        }

        private static Boolean IsSerialableException(Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            var exType = ex.GetType();

            // Constructors are not inherited, so a subclass without its own (SerializationInfo,
            // StreamingContext) constructor fails here even if its base has one.
            var info = exType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, s_serialzationCtorTypes, null);

            return info != null;
        }

        public override string ToString()
        {
            return InnerException != null
                       ? InnerException.ToString()
                       : String.Format("Error Message: {0}{1}Stack Trace: {2}{1}", Message, Environment.NewLine, StackTrace);
        }
    }
}
