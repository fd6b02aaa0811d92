/*
 * Exception for a remote procedure that cannot be found, whose name-taking constructors build the
 * message from a fixed template; the parameterless one keeps the default Exception message.
 */
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Rpc
{
    [Serializable]
    public class RemoteProcedureNotFoundException : Exception
    {
        public RemoteProcedureNotFoundException() { }
        /// <summary>
        /// Takes a method name, not a message: passing "Ping" yields the message RPC Method 'Ping'
        /// does not exist.
        /// </summary>
        public RemoteProcedureNotFoundException(string methodName) : base(string.Format(FormatString, methodName)) { }
        public RemoteProcedureNotFoundException(string methodName, Exception innerException) : base(string.Format(FormatString, methodName), innerException) { }
        protected RemoteProcedureNotFoundException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }

        const string FormatString = "RPC Method '{0}' does not exist";
    }
}
