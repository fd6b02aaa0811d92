/*
 * Declares calls that process queued scans for a batch of site ids and that list, read as text and
 * delete scan log entries.
 */
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    /// <summary>
    /// Network discovery importants
    /// </summary>
    public interface INetworkDiscoveryService
    {
        bool ProcessScansInQue(string[] Site_ids);
        List<Network_scan_log> GetNetwork_scan_log(string Site_id);
        void DeleteNetwork_scan_log(string logpath);
        string GetNetwork_scan_logTxt(string FileName);
    }
}
