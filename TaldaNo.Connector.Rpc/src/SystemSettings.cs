/*
 * Exposes process-wide HTTP and TLS settings as static properties that read and write
 * System.Net.ServicePointManager directly. A change therefore affects every later connection that
 * goes through that manager in the process, not just RPC traffic. The class keeps no state of its
 * own, so each getter reports whatever is currently set, including values assigned by other code.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace TaldaNo.Connector.Rpc
{
    public static class SystemSettings
    {
        public static Boolean CheckCRLs
        {
            get { return ServicePointManager.CheckCertificateRevocationList; }
            set { ServicePointManager.CheckCertificateRevocationList = value; }
        }

        public static Boolean CheckServerCertificates
        {
            // Reports true only when no validation callback is installed. Any callback installed
            // elsewhere, even one that validates strictly, reads as false.
            get { return ServicePointManager.ServerCertificateValidationCallback == null; }
            set { 
                if (value)
                {
                    // Clearing the callback also removes any callback installed by other code, and
                    // it restores the framework's default certificate chain and name checks.
                    ServicePointManager.ServerCertificateValidationCallback = null;
                }
                else
                {
                    // Callback always returns true - "accept all"
                    ServicePointManager.ServerCertificateValidationCallback = 
                        (Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => { return true; };
                }
            }
        }

        /// <summary>
        /// The new limit applies to service points created after the assignment. Service points
        /// that already exist keep their own limit.
        /// </summary>
        public static Int32 ConnectionLimit
        {
            get { return ServicePointManager.DefaultConnectionLimit; }
            set { ServicePointManager.DefaultConnectionLimit = value; }
        }

        public static Boolean Expect100Continue
        {
            get { return ServicePointManager.Expect100Continue; }
            set { ServicePointManager.Expect100Continue = value; }
        }

        public static SecurityProtocolType SupportedProtocols
        {
            get { return ServicePointManager.SecurityProtocol; }
            // SecurityProtocolType is a flags value and assignment replaces it. For example,
            // setting only Tls12 turns off any other protocol that was enabled before.
            set { ServicePointManager.SecurityProtocol = value; }
        }
    }
}
