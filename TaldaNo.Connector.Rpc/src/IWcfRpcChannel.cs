using System.ServiceModel;

namespace TaldaNo.Connector.Rpc
{
    /// <summary>
    /// The channel form of IWcfRpc that ChannelFactory hands out: the contract plus the client
    /// channel's Close/Abort.
    /// </summary>
    public interface IWcfRpcChannel : IWcfRpc, IClientChannel
    {
    }
}
