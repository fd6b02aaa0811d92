using System;

namespace TaldaNo.Connector.Core.Interfaces {
    /// <remarks>
    /// Changes to this class should remain compatible with the Cloud "Relay Registration Service".
    /// </remarks>
    [Serializable()]
    public class RegistrationRequest {
        /// <summary>
        /// Identity of this endpoint and of its machine and forest for registration.
        /// </summary>
        public Guid EndpointUuid { get; set; }
        public string ForestName { get; set; }
        public string ForestUuid { get; set; }
        public string MachineName { get; set; }
        public string MachineSid { get; set; }
        /// <summary>
        /// Tenant admin credentials and client secret are held as plain strings in this
        /// serializable object.
        /// </summary>
        public string TenantAdminPass { get; set; }
        public string TenantAdminUser { get; set; }
        public string ClientSecretValue { get; set; }
    }
}
