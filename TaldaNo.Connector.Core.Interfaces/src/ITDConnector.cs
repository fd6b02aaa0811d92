using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Operations exposed by the connector agent.
    /// </summary>
    public interface ITDConnector
    {
        /// <summary>
        /// Gets the version of the connector, since their is no callback in
        /// RpcProxy to get pipe credentials, use the query method
        /// </summary>
        /// <returns>IADProxy version</returns>
        string IADProxyVersion();

        /// <summary>
        /// The three Measure methods share MeasureStatsData. MeasureStats takes and returns it.
        /// </summary>
        MeasureStatsData MeasureDownload();
        MeasureStatsData MeasureStats(MeasureStatsData statsData);
        bool MeasureUpload(MeasureStatsData statsData);

        /// <summary>
        /// Private "operation" between Galletec Client and IADProxy 
        /// Used to determine if the ServiceBus for the connector is online and servicing requests.
        /// </summary>
        /// <returns>True - IADProxy is up and online. Authenticate this request.</returns>
        bool Ping();

        /// <summary>
        /// Downloads and converts the proxy logs into a client-usable format.
        /// </summary>
        /// <param name="id">A GUID to identify requests to stop the transfer.</param>
        /// <param name="startDate">The date from which to include logs.</param>
        /// <param name="endDate">The date through which to include logs.</param>
        /// <param name="maxBlockInMegs">Maximum block of logfiles to retrieve.</param>
        /// <param name="perLineDateCheck">Perform per line reads of the log, checking timestamps</param>
        /// <returns>True if successful, false if an error occurs.</returns>
        bool PullLogs(string id, DateTime startDate, DateTime endDate, int maxBlockInMegs, bool perLineDateCheck);

        /// <summary>
        /// Cancels a log pull.
        /// </summary>
        /// <returns></returns>
        string PullLogsCancel();

        /// <summary>
        /// Uses the Service Bus API to close/reopen the connection
        /// </summary>
        void ReconnectServiceBus();

        /// <summary>
        /// Returns a list of ExpandoObject, so result fields are dynamic and not checked at compile
        /// time.
        /// </summary>
        List<System.Dynamic.ExpandoObject> RunPowershell(string name, IDictionary<string, object> args);

        /// <summary>
        /// Plain string names, unlike the descriptor-based UserInGroupV2 on IADDirectoryService.
        /// </summary>
        bool UserInGroup(string user, string group);

        /// <summary>
        /// Validates a certificate in terms of source/trust, revocation.
        /// </summary>
        /// <param name="request">Matching thumbprint and/or full cert</param>
        /// <returns></returns>
        CertValidationResult ValidateCertificate(CertValidationRequest request);
    }
}
