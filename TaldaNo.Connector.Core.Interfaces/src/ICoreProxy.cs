using System.Collections.Generic;
using TaldaNo.Connector.Core.Data;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// No explicit values: members are numbered from 0 in declaration order. Inserting or
    /// reordering members shifts the number of every later member.
    /// </summary>
    public enum CoreProxySettings
    {
        TenantEnabled,
        WebProxyPort,
        WebProxyEnabled,
        WebProxyHostname,
        IwaHttpPort,
        IwaHttpsPort,
        IwaUsesHttps,
        IwaEnabled,
        Log4NetConfig,
        RegistryConfig,
        EndpointTimeoutOpen,
        EndpointTimeoutClose,
        EndpointTimeoutRecv,
        EndpointTimeoutSend
    }

    /// <summary>
    /// Core proxy service.
    /// </summary>
    public interface ICoreProxy
    {
        /// <summary>
        /// Returns all enabled features in the <c>TaldaNo.Connector.Core</c> assembly.
        /// </summary>
        /// <returns>List of feature names.</returns>
        ICollection<string> GetFeatures();

        /// <summary>
        /// Returns all services that implement a WCF interface in the <c>TaldaNo.Connector.Core</c> assembly.
        /// </summary>
        /// <returns>List of service names.</returns>
        ICollection<string> GetRpcInterfaces();

        /// <summary>
        /// Starts a service.
        /// </summary>
        /// <param name="serviceName">The name of the service to start.</param>
        void StartService(string serviceName);

        /// <summary>
        /// Stops a service.
        /// </summary>
        /// <param name="serviceName">The name of the service to stop.</param>
        void StopService(string serviceName);

        /// <summary>
        /// Settings arrive as a DataEntity rather than as a typed object.
        /// </summary>
        void UpdateSettings(DataEntity settings);
    }
}
