/*
 * Serves as the WCF service behind the IWcfRpc contract and also builds unopened NetTcp
 * ServiceHost instances that expose that contract at a given URI. Each incoming call is forwarded
 * to the endpoint held statically by RpcHostEndpointRegistrar, so that endpoint must be set before
 * calls arrive. The four factories differ in security: certificate transport and/or message
 * security checked by a caller-supplied validator, message-only certificate security, no security
 * with optional size limits, and Windows transport security with large quotas and three-minute
 * timeouts. The caller opens and closes the returned host.
 */
using System;
using System.IdentityModel.Selectors;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;

namespace TaldaNo.Connector.Rpc
{
    public class TcpWcfHost : IWcfRpc
    {
        /// <summary>
        /// Keeps no state. The three JSON strings pass through unchanged to the registered
        /// endpoint, and its returned string becomes the reply.
        /// </summary>
        public string ExecuteJsonMethod(string methodName, string callInfo, string args)
        {
            return RpcHostEndpointRegistrar.Endpoint.ExecuteJsonMethod(methodName, callInfo, args);
        }

        public static ServiceHost GetCertificateSecureServiceHost(SecurityMode tcpSecurityMode, string listenUri, X509Certificate2 serverCert, X509CertificateValidator validator)
        {
            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = tcpSecurityMode;

            // TransportWithMessageCredential matches both conditions, so it requires client
            // certificates at the transport level and at the message level. With SecurityMode.None
            // neither branch runs, but the server certificate and validator are still assigned.
            if (tcpSecurityMode == SecurityMode.Transport || tcpSecurityMode == SecurityMode.TransportWithMessageCredential)
            {
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
            }

            if (tcpSecurityMode == SecurityMode.Message || tcpSecurityMode == SecurityMode.TransportWithMessageCredential)
            {
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
            }
            // Lifts the received-message and string-content limits to their maximum, so large JSON
            // payloads are not rejected. Other reader quotas and the buffer sizes keep their
            // defaults.
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            Uri serviceAddress = new Uri(listenUri);
            ServiceHost host = new ServiceHost(typeof(TcpWcfHost), serviceAddress);
            // This certificate is what the service presents to clients to authenticate itself in
            // transport and message modes.
            host.Credentials.ServiceCertificate.Certificate = serverCert;
            host.AddServiceEndpoint(typeof(IWcfRpc), binding, string.Empty);
            // In Custom mode, the supplied validator alone decides whether a client certificate is
            // accepted, in place of the built-in chain or peer trust checks.
            host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            host.Credentials.ClientCertificate.Authentication.CustomCertificateValidator = validator;
            // The loop only adjusts behaviors that are already in the description, whether from
            // configuration or from the host's defaults. If no ServiceThrottlingBehavior or
            // ServiceMetadataBehavior is present, none is added, and the WCF default throttles
            // stay in force.
            foreach (var behavior in host.Description.Behaviors)
            {
                if (behavior is ServiceMetadataBehavior)
                {
                    ((ServiceMetadataBehavior)behavior).HttpGetEnabled = false;
                }
                
                if (behavior is ServiceThrottlingBehavior)
                {
                    ServiceThrottlingBehavior throttlingBehavior = (ServiceThrottlingBehavior)behavior;
                    // Raising all three throttles to Int32.MaxValue removes WCF's concurrency
                    // caps, so the number of parallel calls, instances and sessions is bounded
                    // only by machine resources.
                    throttlingBehavior.MaxConcurrentCalls = Int32.MaxValue;
                    throttlingBehavior.MaxConcurrentInstances = Int32.MaxValue;
                    throttlingBehavior.MaxConcurrentSessions = Int32.MaxValue;
                }                
            }
            return host;
        }

        /// <summary>
        /// Same certificate setup as the general factory in Message mode, with two differences. It
        /// keeps WCF's default message-size and reader quotas, and it turns on exception details in
        /// faults.
        /// </summary>
        public static ServiceHost GetCertificateSecureMessageServiceHost(string listenUri, X509Certificate2 serverCert, X509CertificateValidator validator)
        {
            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = SecurityMode.Message;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
            Uri serviceAddress = new Uri(listenUri);
            ServiceHost host = new ServiceHost(typeof(TcpWcfHost), serviceAddress);
            host.Credentials.ServiceCertificate.Certificate = serverCert;
            host.AddServiceEndpoint(typeof(IWcfRpc), binding, "");
            host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            host.Credentials.ClientCertificate.Authentication.CustomCertificateValidator = validator;
            foreach (var behavior in host.Description.Behaviors)
            {
                if (behavior is ServiceMetadataBehavior)
                {
                    ((ServiceMetadataBehavior)behavior).HttpGetEnabled = false;
                }
                // ServiceDebugBehavior is present on a ServiceHost by default, so this branch
                // normally runs. Server exception details are then sent back to clients inside
                // faults.
                if (behavior is ServiceDebugBehavior)
                {
                    ((ServiceDebugBehavior)behavior).IncludeExceptionDetailInFaults = true;
                }
                if (behavior is ServiceThrottlingBehavior)
                {
                    ServiceThrottlingBehavior throttlingBehavior = (ServiceThrottlingBehavior)behavior;
                    throttlingBehavior.MaxConcurrentCalls = Int32.MaxValue;
                    throttlingBehavior.MaxConcurrentInstances = Int32.MaxValue;
                    throttlingBehavior.MaxConcurrentSessions = Int32.MaxValue;
                }                
            }
            return host;
        }

        /// <summary>
        /// Uses neither transport nor message security, and no client credential is requested or
        /// validated.
        /// </summary>
        public static ServiceHost GetInsecureServiceHost(string listenUri, int MessageSizeLimits = 0)
        {
            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = SecurityMode.None;
            Uri serviceAddress = new Uri(listenUri);
            ServiceHost host = new ServiceHost(typeof(TcpWcfHost), serviceAddress);

            // A value of 0 or below keeps the WCF defaults. A positive value sets all three sizes
            // to the same number; for example, 1048576 sets received size, buffer pool and buffer
            // to 1 MB each. The limits are set before the binding is passed to AddServiceEndpoint.
            if (MessageSizeLimits > 0)
            {
                binding.MaxReceivedMessageSize = MessageSizeLimits;
                binding.MaxBufferPoolSize = MessageSizeLimits;
                binding.MaxBufferSize = MessageSizeLimits;
            }

            host.AddServiceEndpoint(typeof(IWcfRpc), binding, string.Empty);
            foreach (var behavior in host.Description.Behaviors)
            {
                if (behavior is ServiceMetadataBehavior)
                {
                    ((ServiceMetadataBehavior)behavior).HttpGetEnabled = false;
                }
                if (behavior is ServiceDebugBehavior)
                {
                    ((ServiceDebugBehavior)behavior).IncludeExceptionDetailInFaults = true;
                }
                if (behavior is ServiceThrottlingBehavior)
                {
                    ServiceThrottlingBehavior throttlingBehavior = (ServiceThrottlingBehavior)behavior;
                    throttlingBehavior.MaxConcurrentCalls = Int32.MaxValue;
                    throttlingBehavior.MaxConcurrentInstances = Int32.MaxValue;
                    throttlingBehavior.MaxConcurrentSessions = Int32.MaxValue;
                }                
            }
            return host;
        }

        /// <summary>
        /// Authenticates clients with their Windows credentials over transport security. No
        /// certificate or validator is involved, and this factory does not touch any behavior, so
        /// default throttles and fault settings stay in place.
        /// </summary>
        public static ServiceHost GetSSPIServiceHost(string listenUri)
        {
            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = SecurityMode.Transport;
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            
            // Raising every reader quota to the maximum means large, long or deeply nested
            // messages are not rejected while the XML is read.
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;

            // Three minutes bounds how long a session may stay idle before it is closed, and how
            // long sending a reply may take.
            binding.ReceiveTimeout = TimeSpan.FromMinutes(3);
            binding.SendTimeout = TimeSpan.FromMinutes(3);

            Uri serviceAddress = new Uri(listenUri);
            ServiceHost host = new ServiceHost(typeof(TcpWcfHost), serviceAddress);
            host.AddServiceEndpoint(typeof(IWcfRpc), binding, string.Empty);

            return host;
        }
    }
}
