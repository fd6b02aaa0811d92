using System.ServiceModel;

namespace TaldaNo.Connector.Rpc
{
    /// <summary>
    /// Namespace and Name form the contract identity on the wire; changing either breaks
    /// compatibility with the other side.
    /// </summary>
    [ServiceContract(Namespace = "http://rpc.example/", Name="IWcfRpc")]
    public interface IWcfRpc
    {
        /// <summary>
        /// Call this method to execute an RPC call on the server.  The server will
        /// return the json for the result.
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="callInfoJson"></param>
        /// <param name="argsJson"></param>
        /// <returns></returns>
        [OperationContract]
        string ExecuteJsonMethod(string methodName, string callInfoJson, string argsJson);
    }
}
