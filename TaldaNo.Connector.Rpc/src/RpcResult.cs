using System;

using TaldaNo.Connector.Core.Exceptions;

namespace TaldaNo.Connector.Rpc
{
    /// <summary>
    /// Returned for every call. When both Exception and RpcError are set, Exception takes
    /// precedence.
    /// </summary>
    public class RpcResult
    {
        public enum RpcLayerError
        {
            None,
            Unknown,
            RemoteProcedureNotFound
        }

        [NonSerialized]
        public const int CURRENT_SERVER_VERSION = 2;

        /// <summary>
        /// Provides a mechanism to ship serialized exceptions that occur
        /// on the remote side of the RPC call
        /// </summary>
        public RpcHostSerializedException Exception { get; set; }

        /// <summary>
        /// Used to track who has a performance problem. 
        /// Especially when the server pushes back.
        /// Execution time in Microseconds
        /// </summary>
        public long InvocationTime { get; set; }

        /// <summary>
        /// Used to provide mechanism to ship back the "obj" result
        /// of the RPC call.
        /// </summary>
        public Object Result { get; set; }
        
        /// <summary>
        /// When a well known error occurs on the RPC layer 
        /// this enumeration will report it to the client so 
        /// the translation from Serialized Exception to Local Exception
        /// may occur.
        /// </summary>
        public RpcLayerError RpcError { get; set; }

        private static void ThrowExceptionOnError(RpcLayerError error, string methodName)
        {
            switch (error)
            {
                // None does nothing, so this method can be called without checking the error
                // first.
                case RpcLayerError.None: return;
                case RpcLayerError.Unknown:
                    throw new ApplicationException(string.Format("Unknown RPC error executing: '{0}'", methodName));
                case RpcLayerError.RemoteProcedureNotFound:
                    throw new RemoteProcedureNotFoundException(methodName);
                default:
                    // Reached for values outside the declared members, such as (RpcLayerError)7.
                    // The raw value is put in the message.
                    throw new ApplicationException(string.Format("Unknown RPC error while executing '{0}': {1}", methodName, error));
            }
        }

        /// <summary>
        /// Public method that is called on the RPC client side to 
        /// prompt translation of "Remote" exceptions to "local" exceptions
        /// and to prompt the translation of RPC layer error codes.
        /// </summary>
        /// <param name="methodName"></param>
        public void ThrowIfNecessary(String methodName)
        {
            // Order matters here. A shipped inner exception is rethrown as its own type, so
            // callers can catch the original exception. Otherwise the serialized exception is
            // wrapped. RpcError is only checked when no exception came back.
            if (this.Exception != null && this.Exception.InnerException != null)
            {
                this.Exception.InnerException.PreserveStackTrace();
                throw this.Exception.InnerException;
            }
            if (this.Exception != null)
            {
                throw new RemoteProcedureException(this.Exception);
            }
            if (RpcError != RpcLayerError.None)
            {
                ThrowExceptionOnError(RpcError,methodName);
            }
        }
    }
}
