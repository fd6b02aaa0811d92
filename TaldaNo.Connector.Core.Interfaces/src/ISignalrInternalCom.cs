namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Procedure for local inter-process communication for Proxy Log Pull
    /// </summary>
    public interface ISignalrInternalCom
    {
        /// <summary>
        /// The method will send the IProxyLogPull data using the installed Service Manager API
        /// to the service running locally on <c>ServicesPort</c>
        /// </summary>
        /// <param name="state">JSON serialized object represnting the PullLogResult</param>
        /// <param name="connectionId">The id allocated by TaldaNo.Connector.Core.Services.Hubs.ConnectorHub.OnConnected()</param>
        void SendPullLogMessage(PullLogState state, string connectionId, byte[] data);
    }
}
