/*
 * Declares the single call through which a SignalRSettings object is passed in.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public interface IProxySignalR
    {
        void SetSignalRSettings(SignalRSettings settings);
    }
}
