using System;
using System.Collections.Generic;
using TaldaNo.Connector.Core.Data;

namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Proxy to Cloud Service interface.
    /// </summary>
    public interface ICoreService
    {
        /// <summary>
        /// This interface is the local contract for calls that reach the cloud service.
        /// </summary>
        ConnectorNotificationCheckMasterResult ConnectorNotificationCheckMaster(ConnectorNotificationCheckMasterParam checkMasterParam);

        EncryptActionResult DecryptString(string value);

        EncryptActionResult EncryptString(string value);
        
        /// <summary>
        /// This will take the request from GalletecClient and execute it using an authenticated spoof of the customer
        /// </summary>
        /// <param name="methodName">Name of the service method to call</param>
        /// <param name="rpcInfoJson">serialized json containing the signed rpcinfo structure</param>
        /// <param name="argumentJson">json escaped string of the argument structure to call the method with</param>
        /// <param name="username">UPN to be granted the theif session</param>
        /// <returns>rpcResult object json escaped string or serialized galletecException</returns>
        string ExecuteRedirectedMethod(string methodName, string rpcInfoJson, string argumentJson, string username);

        string ForwardedWriteEvent(string jsonEvent);

        CloudPipeData GetCloudPipeInfo(DataEntity args);

        string GetDeadLetterCert();

        /// <summary>
        /// Two overloads. The second narrows the lookup by feature name.
        /// </summary>
        string GetMaster(string customerId);

        string GetMaster(string customerId, string feature);

        DataEntity GetNextDeadLetterMessage();

        /// <summary>
        /// Returns the password as a plain string.
        /// </summary>
        string GetOneTimePassword();
        List<SerializedProxy> GetProxies();

        ServiceBusData GetServiceBusData();

        Dictionary<string, string> GetSettings(string customerId, List<string> keys);

        /// <summary>
        /// Gets the software update URI from the cloud service. Currently updating will only occur when a software update publish event has been posted but
        /// in the future we may support over-riding the update patch. Serves as a way to supply update config.
        /// </summary>
        /// <returns></returns>
        string GetSoftwareUpdateLocation(Dictionary<string,string> parameters);

        /// <summary>
        /// Requests the async complication override, used to override the IADProxy features
        /// </summary>
        /// <returns>dictionary containing overrides</returns>
        Dictionary<string, string> IndicateIwaCompatibility();

        /// <summary>
        /// Tells the cloud InterfaceSerivce version so IADProxies can adjust accordingly.
        /// </summary>
        /// <returns>string containing the TaldaNo.Connector.InterfacesVersion</returns>
        string InterfaceVersion();

        void NotifyDomains(List<ProxyDomainInfo> proxyDomainInfoList);

        /// <summary>
        /// As of ADProxy 2.2, the DomainTopology is sent so that the server can update without an ID sweep. 
        /// Later, NotifyDomains will be retired.
        /// </summary>
        /// <param name="proxyDomainInfoList"></param>
        /// <param name="domainTopology"></param>
        void NotifyDomains_v2(List<ProxyDomainInfo> proxyDomainInfoList, DataEntity domainTopology);

        /// <summary>
        /// The changed list pairs two entries per change, unlike NotifyUsersChanged, which passes
        /// one entry per changed user.
        /// </summary>
        void NotifyEntitiesChanged2(List<SerializedDirectoryEntry> removed, List<SerializedDirectoryEntry> added,
            List<Tuple<SerializedDirectoryEntry, SerializedDirectoryEntry>> changed);

        void NotifyForests(List<string> forestInfoList);

        /// <summary>
        /// Notifies the core that one or more users have changed, and queues a resync of the
        /// affected users. This API was used before FIM, but has since been replaced.
        /// </summary>
        /// <param name="removed">List of serialized users that have been removed.</param>
        /// <param name="added">List of serialized users that have been added.</param>
        /// <param name="changed">List of serialized users that have changed.</param>
        void NotifyUsersChanged(List<SerializedDirectoryEntry> removed, List<SerializedDirectoryEntry> added,
            List<SerializedDirectoryEntry> changed);

        /// <summary>
        /// Collect information about the environment of an AD Proxy installation. This data
        /// will be used to characterize actual customer environments.
        /// </summary>
        /// <param name="environmentInfo">The information to report.</param>
        void NotifyEnvironmentInfo(EnvironmentInfo environmentInfo);

        PingResult PingProxyIfNotOnline();

        void ProxyGoodbye();

        void ProxyHello(ProxyHelloArgument helloArg);

        /// <summary>
        /// Data arrives as raw bytes together with state. The receiver uses state to tell ongoing
        /// chunks from the end or a cancel.
        /// </summary>
        void PullLogData(Guid proxyId, string directory, PullLogState state, byte[] data);

        void PostEvent(List<DataEntity> eventList);

        void ReplyToDeadLetterMessage(string messageId, string reply);

        void RequestPing(string customerId, string proxyId);

        /// <summary>
        /// Overload for one recipient given as a string.
        /// </summary>
        bool SendMail(string from, string to, string subject, string text, string html);

        /// <summary>
        /// Overload for several recipients given as a list.
        /// </summary>
        bool SendMail(string from, List<string> to, string subject, string text, string html);

        /// <summary>
        /// Sets setting values in Cloud Service's database.
        /// </summary>
        /// <param name="customerId">This is not currently being used.</param>
        /// <param name="data">Dictionary with the settings to set.</param>
        bool SetSettings(string customerId, Dictionary<string, SettingsData> data);

        /// <summary>
        /// The event is passed as a JSON string, not as a typed object.
        /// </summary>
        void StoreAuditEvent(string eventType, string jsonEvent);

        /// <summary>
        /// Uploads and downloads in one call. The returned dictionary holds values for
        /// keysForDownload.
        /// </summary>
        Dictionary<string, string> SyncSettings(Dictionary<string, SettingsData> dataToUpload, List<string> keysForDownload);

        /// <summary>
        /// Verify Add-On license, to run the associated feature.
        /// </summary>
        /// <param name="request">AddOn represents a feature/plugin that runs on the proxy server. A license is required to run it.</param>
        /// <returns>Returns the Add-On result indicating status of the license.</returns>
        AddOnResult VerifyAddOn(AddOnRequest request);

        /// <summary>
        /// Verify Add-On license, to run the associated feature.
        /// </summary>
        /// <param name="requests">Accepts a request range of requested add-on licenses.</param>
        /// <returns>Returns the Add-On result an enumerable range of all of the licenses requested.</returns>
        List<AddOnResult> GetAddOnsConfig(List<AddOnRequest> requests);

        /// <summary>
        /// Send request data to Galletec technical support.
        /// </summary>
        /// <param name="request">The content of the request</param>
        /// <returns></returns>
        AuthorizedActionResult SendDataToConnector(string request);

        /// <summary>
        /// Notifies the cloud service of failed sql auth attempt based on udf.
        /// </summary>
        /// <param name="removed">not implemented.</param>
        /// <param name="added">collection of failed auths.</param>
        /// <param name="changed">not implemented.</param>
        void NotifySQLChanged(List<SerializedSQLEntry> removed, List<SerializedSQLEntry> added,
            List<Tuple<SerializedSQLEntry, SerializedSQLEntry>> changed);

        /// <summary>
        /// Update Connector's signalR connection ID
        /// </summary>
        /// <param name="entity"></param>
        void UpdateConnectorSignalRConnectionInfo(DataEntity entity);

        /// <summary>
        /// Gets the ServiceManagerCloudEnabled setting from server for a given customer
        /// </summary>
        /// <returns>true of false</returns>
        bool GetIsServiceManagerCloudEnabled();
        #region AD Provisioning Methods
        /// <summary>
        /// Checks to see if the proxy agent needs a report update
        /// </summary>
        /// <param name="jobid">The jobid.</param>
        /// <param name="updateid">The updateid.</param>
        /// <returns>bool</returns>
        bool GetIfNeedsReportUpdate(string jobid, string updateid);

        /// <summary>
        /// Does the report update.
        /// </summary>
        /// <param name="jobid">The jobid.</param>
        /// <param name="updateid">The updateid.</param>
        /// <param name="report">The report.</param>
        void DoReportUpdate(string jobid, string updateid, string report);
        #endregion AD Provisioning Methods
    }
}
