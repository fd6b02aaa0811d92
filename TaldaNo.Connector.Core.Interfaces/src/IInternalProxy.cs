using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Inherits Ping from IPingable, so implementers must also answer Ping.
    /// </summary>
    public interface IInternalProxy : IPingable
    {
        /// <summary>
        /// Takes the same parameter shape as GetSoftwareUpdateLocation on ICoreService.
        /// </summary>
        UpdateLocationActionResult GetAutoUpdateLocation(Dictionary<string, string> parameters);
        CloudStatusResult GetCloudStatus();
        /// <summary>
        /// Shares its return type with GetCloudStatus. The name marks it as the variant that
        /// refreshes the status.
        /// </summary>
        CloudStatusResult RefreshCloudStatus();
        AuthorizedActionResult RefreshWebProxySettings();
        /// <summary>
        /// Verify Add-On license, to run the associated feature.
        /// </summary>
        /// <param name="request">AddOn represents a feature/plugin that runs on the proxy server. A license is required to run it.</param>
        /// <returns>Returns the Add-On result indicating status of the license.</returns>
        AddOnResult VerifyAddOn(AddOnRequest request);

        /// <summary>
        /// Remote RPC -> Localhost RPC -> ICoreService
        /// </summary>
        /// <param name="request">The content of the request</param>
        /// <returns></returns>
        AuthorizedActionResult SendDataToConnector(string request);
    }
}
