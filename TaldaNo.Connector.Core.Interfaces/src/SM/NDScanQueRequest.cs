/*
 * Pairs a request listing site ids with a result carrying a Network_scan_que, or a HasError flag
 * and exception text.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public class NDScanQueRequest
    {
        public String[] Site_ids { get; set; }
    }

    public class NDScanQueResult
    {
        public Network_scan_que Network_scan_que { get; set; }
        public Boolean HasError { get; set; }

        public String ErrorException { get; set; }
    }
}
