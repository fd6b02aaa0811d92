/*
 * Serializable registration outcome: a result code, alias, customer user, pod name, tenant and
 * proxy ids, Base64 certificate strings and an exception message. The proxy certificate travels
 * only as ProxyCertificateBase64. The X509Certificate2 object and its source string are
 * NonSerialized, so a deserialized copy starts without them and the getter rebuilds them on first
 * read.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace TaldaNo.Connector.Core.Interfaces {
    [Serializable()]
    public class RegistrationResult {
        /// <summary>
        /// UnknownError is the first member, value 0, so an unset Code reads as UnknownError.
        /// </summary>
        public enum ResultCode {
            UnknownError,
            Success,
            UnAuthorized
        }

        public string Alias {
            get;
            set;
        }
        public ResultCode Code {
            get;
            set;
        }
        public string CustomerUserName {
            get;
            set;
        }
        public string CustomerUserUuid {
            get;
            set;
        }
        public string PodFqdn {
            get;
            set;
        }

        /// <remarks>
        /// Used by deep cloning tools, which can not handle X509Cert2.
        /// </remarks>
        public string ProxyCertificateBase64 {
            get;
            set;
        }

        [NonSerialized]
        private X509Certificate2 proxyCertificate;

        [NonSerialized]
        private string proxyCertificateSource;

        public X509Certificate2 ProxyCertificate {
            get {
                // Null or empty Base64 returns null but leaves any previously built certificate in
                // the field.
                if(string.IsNullOrEmpty(ProxyCertificateBase64)) {
                    return null;
                }

                // Builds the certificate once per Base64 value and reuses it while it is not disposed;
                // its private key is stored in the machine store with PersistKeySet; invalid Base64
                // throws FormatException.
                if(proxyCertificate == null || proxyCertificate.Handle == IntPtr.Zero || proxyCertificateSource != ProxyCertificateBase64) {
                    proxyCertificate = new X509Certificate2(
                      rawData: Convert.FromBase64String(ProxyCertificateBase64),
                      password: string.Empty,
                      keyStorageFlags: X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet
                    );
                    proxyCertificateSource = ProxyCertificateBase64;
                }
                return proxyCertificate;
            }
        }

        public string TrustedRootCertBase64 {
            get;
            set;
        }

        public string ServerCert64 {
            get;
            set;
        }

        public string ProxyGuid {
            get;
            set;
        }

        public string TenantId {
            get;
            set;
        }

        public string ExceptionMessage {
            get;
            set;
        }
    }
}
