using Castle.DynamicProxy;
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace TaldaNo.Connector.Rpc
{
    /// <summary>
    /// Client side of the RPC channel; static helpers build a channel factory per transport and run
    /// a caller's action against a typed proxy.
    /// </summary>
    public class WcfClient : IRpcEndpoint
    {
        /// <summary>
        /// The default send timeout for HTTP channel factories.  Defaults
        /// to 5 minutes.
        /// </summary>
        private static readonly TimeSpan s_defaultHttpSendTimeout = TimeSpan.FromMinutes(5);

        /// <summary>
        /// The default receive timeout for HTTP channel factories.  Defaults
        /// to 5 minutes.
        /// </summary>
        private static readonly TimeSpan s_defaultHttpReceiveTimeout = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Gets the internal WCF RPC channel that connects to the server.
        /// </summary>
        public IWcfRpcChannel Channel
        {
            // The connection flags below are static, so they reflect the last call made by any
            // instance.
            get { return m_channel; }
        }

        /// <summary>
        /// The last exception returned by the ExecuteJsonMethod invocation.  Will
        /// be null if the last call succeeded.
        /// </summary>
        public static Exception LastConnectionException
        {
            get;
            private set;
        }

        /// <summary>
        /// True if the last messsage made it to the server and was successfully
        /// processed.  False if the last invocation of ExecuteJsonMethod caused
        /// an exception at the WCF level (meaning the server did not handle the
        /// message correctly or there was a network error).
        /// </summary>
        public static bool LastConnectionSuccessful
        {
            get;
            private set;
        }

        /// <summary>
        /// A utc-timestamped long for the last attempt to communicate with the server.
        /// This value is the result of calling DateTime.UtcNow.Ticks.
        /// </summary>
        public static long LastConnectionTimestamp
        {
            get;
            private set;
        }

        /// <summary>
        /// Assigned once by the constructor; every call goes through this channel.
        /// </summary>
        private readonly IWcfRpcChannel m_channel = null;
        private Uri m_uri = null;
        /// <summary>
        /// Certificate HTTPS factories are cached process-wide, keyed case-insensitively by url and
        /// certificate thumbprints, and are never closed by the wrapper.
        /// </summary>
        private readonly static
            System.Collections.Concurrent.ConcurrentDictionary<string, ChannelFactory<IWcfRpcChannel>> s_httpsFactories =
            new System.Collections.Concurrent.ConcurrentDictionary<string, ChannelFactory<IWcfRpcChannel>>(StringComparer.OrdinalIgnoreCase);

        // This is used internally to construct connections with the right endpoints.
        // It should not be called externally.
        private WcfClient()
        {
        }

        private WcfClient(IWcfRpcChannel channel, string uri=null)
        {
            m_channel = channel;
            if (uri != null)
            {
                m_uri = new Uri(uri);
            }
        }

        /// <summary>
        /// Creates/returns an https client factory that uses client certificate authentication.
        /// </summary>
        /// <param name="url">The https url</param>
        /// <param name="clientCert">This is the client's certificate.  The server
        /// must have a known "root CA" that signed this certificate for it to be
        /// successfully authenticated.</param>
        /// <param name="serverCert">The server's certificate.  This is required
        /// if the server is not using a certificate that is signed by a "root CA".
        /// If no server cert is given, the client will attempt to authenticate
        /// the server using the "root certifcate services" of a CA.</param>
        /// <param name="dnsName">If this value is not null, the server identity
        /// will be confirmed with this DNS name instead of using the host name
        /// on the url for that purpose.</param>
        /// <returns></returns>
        private static ChannelFactory<IWcfRpcChannel> CreateCertificateHttpsClient(string url, X509Certificate2 clientCert,
            X509Certificate2 serverCert = null, string dnsName = null)
        {
            // dnsName is not part of the key, so a later call with another DNS name reuses the
            // factory built for the first one.
            string cacheKey = string.Format("{0}|{1}|{2}", url, clientCert.Thumbprint, serverCert == null?"NoServerCert":serverCert.Thumbprint);
            // Under concurrent first calls GetOrAdd may run the builder more than once, but only
            // one factory is stored and returned.
            return s_httpsFactories.GetOrAdd(cacheKey, (s) => CreateCertificateHttpsClientPrivate(url, clientCert, serverCert, dnsName));
        }

        /// <summary>
        /// Creates/returns an https client factory that uses client certificate authentication.
        /// </summary>
        /// <param name="url">The https url</param>
        /// <param name="clientCert">This is the client's certificate.  The server
        /// must have a known "root CA" that signed this certificate for it to be
        /// successfully authenticated.</param>
        /// <param name="serverCert">The server's certificate.  This is required
        /// if the server is not using a certificate that is signed by a "root CA".
        /// If no server cert is given, the client will attempt to authenticate
        /// the server using the "root certifcate services" of a CA.</param>
        /// <param name="dnsName">If this value is not null, the server identity
        /// will be confirmed with this DNS name instead of using the host name
        /// on the url for that purpose.</param>
        /// <returns></returns>
        private static ChannelFactory<IWcfRpcChannel> CreateCertificateHttpsClientPrivate(string url, X509Certificate2 clientCert,
            X509Certificate2 serverCert = null, string dnsName = null)
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            // Every size and reader quota is raised to Int32.MaxValue so large JSON payloads are
            // not rejected by default WCF limits.
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;

            Uri serverUrl = new Uri(url);

            DnsEndpointIdentity id = null;
            if (dnsName == null)
            {
                // Without an explicit name the server identity is checked against the url's host.
                id = new DnsEndpointIdentity(serverUrl.DnsSafeHost);
            }
            else
            {
                id = new DnsEndpointIdentity(dnsName);
            }
            EndpointAddress address = new EndpointAddress(serverUrl, id);

            // The check is case-sensitive; a url starting "HTTPS" gets message security instead of
            // transport security.
            if (!url.StartsWith("https"))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Message;
            }
            else
            {
                binding.Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
            }

            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;

            var customBinding = new CustomBinding(binding);

            // Keep-alive is turned off, so each request uses its own HTTP connection.
            customBinding.Elements.Find<HttpTransportBindingElement>().KeepAliveEnabled = false;
            
            ChannelFactory<IWcfRpcChannel> httpsFactory = new ChannelFactory<IWcfRpcChannel>(customBinding, address);
            httpsFactory.Credentials.ClientCertificate.Certificate = clientCert;

            if (serverCert != null)
            {
                httpsFactory.Credentials.ServiceCertificate.DefaultCertificate = serverCert;
                // When a server certificate is given, only a certificate with the same thumbprint
                // is accepted, with no chain check.
                httpsFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
                httpsFactory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = new SimpleMatchValidator(serverCert);
            }

            return httpsFactory;
        }

        /// <summary>
        /// Executes the remote JSON method specified by the given params and arguments and
        /// returns the results as a json string.
        /// </summary>
        /// <param name="methodName">The name of the remote method to execute.</param>
        /// <param name="callInfo">A JSON object describing the method call to make.  Contains
        /// the information to call the method.</param>
        /// <param name="args">The JSON array of strings encoding the arguments to the
        /// method being executed.</param>
        /// <returns>A JSON string of the value returned by the method.</returns>
        public string ExecuteJsonMethod(string methodName, string callInfo, string args)
        {
            // The timestamp and flags are recorded on both paths before the exception is rethrown,
            // so callers can inspect them after a failure.
            string retval;
            try
            {
                retval = m_channel.ExecuteJsonMethod(methodName, callInfo, args);
                LastConnectionTimestamp = DateTime.UtcNow.Ticks;
                LastConnectionSuccessful = true;
                LastConnectionException = null;
            }
            catch (Exception ex)
            {
                LastConnectionTimestamp = DateTime.UtcNow.Ticks;
                LastConnectionSuccessful = false;
                LastConnectionException = ex;
                // Rethrown unchanged so the original stack and exception type reach the caller.
                throw;
            }
            return retval;
        }

        /// <summary>
        /// disposeFactory is false only for cached factories, which must stay open for later calls.
        /// </summary>
        private static void ExecuteRpcAction<InterfaceType>(ChannelFactory<IWcfRpcChannel> factory, Action<InterfaceType> action, string uri, bool disposeFactory = true)
            where InterfaceType : class
        {
            WcfClient client = new WcfClient(factory.CreateChannel(), uri);
            InterfaceType service = InterfaceRpcClient<InterfaceType>.GetClient(client);
            WcfClientWrapper<InterfaceType> wrapper = new WcfClientWrapper<InterfaceType>();
            wrapper.Factory = factory;
            wrapper.Client = client;
            wrapper.Interface = service;
            wrapper.DisposeFactory = disposeFactory;
            // The channel, and the factory unless cached, are closed when the action returns or
            // throws.
            using (wrapper)
            {
                action(service);
            }
        }

        /// <summary>
        /// Returns a client that can be used to communicate with the RPC server.
        /// </summary>
        /// <param name="uri">The full URI where the server is located.</param>
        /// <returns>A client instance that can be used to communicate with the server.</returns>
        private static InterfaceType GetClient<InterfaceType>(IWcfRpcChannel channel,
            string uri = null)
            where InterfaceType : class
        {
            WcfClient client = new WcfClient(channel, uri);
            return InterfaceRpcClient<InterfaceType>.GetClient(client);
        }

        private static ChannelFactory<IWcfRpcChannel> GetHttpClientChannelFactory(string url)
        {
            BasicHttpBinding binding = new BasicHttpBinding();

            //set these so that response returns back properly
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;

            // Only the plain HTTP path sets explicit timeouts of five minutes each; the other
            // bindings keep WCF defaults.
            binding.SendTimeout = s_defaultHttpSendTimeout;
            binding.ReceiveTimeout = s_defaultHttpReceiveTimeout;

            
            EndpointAddress address = null;
            
            if (!url.StartsWith("https"))
            {
                binding.Security.Mode = BasicHttpSecurityMode.None;
                address = new EndpointAddress(new Uri(url));
            }
            else
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                // Encrypted transport with no client credential; the server is identified by the
                // url host.
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                Uri serverUrl = new Uri(url);
                address = new EndpointAddress(serverUrl, new DnsEndpointIdentity(serverUrl.DnsSafeHost));
            }

            ChannelFactory<IWcfRpcChannel> httpFactory = new ChannelFactory<IWcfRpcChannel>(binding, address);

            return httpFactory;
        }

        private static ChannelFactory<IWcfRpcChannel> GetInsecureTcpClientChannelFactory(string uri)
        {
            return new ChannelFactory<IWcfRpcChannel>(new NetTcpBinding()
            {
                Security = { Mode = SecurityMode.None },
                MaxReceivedMessageSize = Int32.MaxValue,
                MaxBufferPoolSize = Int32.MaxValue,
                MaxBufferSize = Int32.MaxValue,
                ReaderQuotas = {
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxDepth = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue,
                },
            }, new EndpointAddress(uri));
        }

        private static ChannelFactory<IWcfRpcChannel> GetMessageTcpClientChannelFactory(string uri, X509Certificate2 clientCert,
            X509Certificate2 serverCert = null)
        {
            NetTcpBinding binding = new NetTcpBinding();
            
            binding.Security.Mode = SecurityMode.Message;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;

            //set these so that response returns back properly
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;

            EndpointAddress address = new EndpointAddress(uri);
            
            if (serverCert  != null)
            {
                // The identity is the certificate subject with "CN=" removed, so a subject with
                // more fields than CN gives an identity that includes them.
                DnsEndpointIdentity identity = new DnsEndpointIdentity(serverCert.Subject.Replace("CN=",""));
                address = new EndpointAddress(new Uri(uri), identity);
            }
            
            ChannelFactory<IWcfRpcChannel> tcpFactory = new ChannelFactory<IWcfRpcChannel>(binding, address);
            
            tcpFactory.Credentials.ServiceCertificate.DefaultCertificate = serverCert;
            if (serverCert != null)
            {
                tcpFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
                tcpFactory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = new SimpleMatchValidator(serverCert);
            }
            else
            {
                // Without a server certificate, the server's certificate must chain to a trusted
                // root.
                tcpFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                tcpFactory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = null;
            }
            //have to turn the setting below since server uses self-signed cert and/or cn name cannot be validated correctly  
            //as a result thrown the following exception message on the load command
                //A call to SSPI failed, see inner exception
                //The revocation function was unable to check revocation because the revocation server was offline
            //the setting below allows the client to get around the problem.
            tcpFactory.Credentials.ServiceCertificate.Authentication.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
            // Required for every call, since the binding demands a certificate client credential.
            tcpFactory.Credentials.ClientCertificate.Certificate = clientCert;
            
            return tcpFactory;
        }

        private static ChannelFactory<IWcfRpcChannel> GetSSPITcpClientChannelFactory(string uri, string servicePrincipalName)
        {
            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = SecurityMode.Transport;
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
            //set these so that response returns back properly
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            // With an SPN, Windows authentication targets that principal; otherwise WCF derives
            // the identity from the uri.
            EndpointAddress address = !string.IsNullOrEmpty(servicePrincipalName) ? new EndpointAddress(new Uri(uri), EndpointIdentity.CreateSpnIdentity(servicePrincipalName)) : new EndpointAddress(uri);
            return new ChannelFactory<IWcfRpcChannel>(binding, address);
        }

        /// <summary>
        /// Creates a connection with the given server using HTTP.  The invoked procedures will have the same
        /// authority/permissions as the web application's app-pool identity.
        /// </summary>
        /// <typeparam name="InterfaceType">The type of the class that will be returned that COULD be used to invoke server methods.</typeparam>
        /// <param name="url">The complete url including protocol to the web application service.</param>
        /// <param name="action">A callback that is passed the translated remote server proxy class.  Allows the caller to anonymously invoke remote methods.</param>
        public static void HttpRpc<InterfaceType>(string url, Action<InterfaceType> action)
            where InterfaceType : class
        {
            ChannelFactory<IWcfRpcChannel> channelFactory = GetHttpClientChannelFactory(url);
            ExecuteRpcAction<InterfaceType>(channelFactory, action, url);
        }

        /// <summary>
        /// Creates a connection with the given server using TCP without any transport
        /// security.  Methods called will have the same permission/authority of the
        /// web service running on the server.
        /// </summary>
        /// <typeparam name="InterfaceType">The type that describes the callable remote methods.</typeparam>
        /// <param name="uri">The TCP uri, which must be in the form "net.tcp://computername:port" to connect to.</param>
        /// <param name="action">The action to execute with the connection to the server.</param>
        public static void InsecureTcpRpc<InterfaceType>(string uri, Action<InterfaceType> action)
            where InterfaceType : class
        {
            ChannelFactory<IWcfRpcChannel> channelFactory = GetInsecureTcpClientChannelFactory(uri);
            ExecuteRpcAction<InterfaceType>(channelFactory, action, uri);
        }

        /// <summary>
        /// Make an https request with mutual client-side certificate authentication.  This
        /// sets up the client communication process with the certificate that the client will
        /// use to identify itself to the server.  This method allows a client to access an
        /// https service that requires client-side certificate authentication in addition
        /// to the server's normal server-side certificate authentication.
        /// </summary>
        /// <typeparam name="InterfaceType">The type of the RPC interface to access.</typeparam>
        /// <param name="url">The https url to access.</param>
        /// <param name="clientCert">The client's certificate.</param>
        /// <param name="action">The method to call when the connection is made.</param>
        /// <param name="serverCert">(Optional) The server certificate.  This is needed if the
        /// root CA of the server cert is not on the client machine.</param>
        /// <param name="dnsName">(Optional) The DNS name to use when doing server-side authentication.
        /// This is needed if the DNS name of the server is different than what the host name in the url
        /// is.</param>
        public static void MutualHttpsRpc<InterfaceType>(string url, X509Certificate2 clientCert, Action<InterfaceType> action,
            X509Certificate2 serverCert = null, string dnsName = null)
            where InterfaceType : class
        {
            ChannelFactory<IWcfRpcChannel> channelFactory = CreateCertificateHttpsClient(url, clientCert,
                serverCert, dnsName);
            // false keeps the cached factory open after the call.
            ExecuteRpcAction<InterfaceType>(channelFactory, action, url, false);
        }

        /// <summary>
        /// Creates a connection with the given server using TCP with transport
        /// security using a client-side certificate.
        /// Methods called will have the same permission/authority of the
        /// web service running on the server.
        /// </summary>
        /// <typeparam name="InterfaceType">The type that describes the callable remote methods.</typeparam>
        /// <param name="uri">The TCP uri, which must be in the form "net.tcp://computername:port" to connect to.</param>
        /// <param name="clientCert">The client-side certificate to use for authenticating the client.</param>
        /// <param name="action">The action to execute with the connection to the server.</param>
        /// <param name="serverCert">The server certificate to use for authenticating the server (usually needed
        /// unless the server certificate is signed by a server/client accepted and universal trusted root CA).</param>
        public static void SecureMessageRpc<InterfaceType>(string uri, X509Certificate2 clientCert, Action<InterfaceType> action,
            X509Certificate2 serverCert = null)
            where InterfaceType : class
        {
            ChannelFactory<IWcfRpcChannel> channelFactory = GetMessageTcpClientChannelFactory(uri, clientCert, serverCert);
            ExecuteRpcAction<InterfaceType>(channelFactory, action, uri);
        }

        /// <summary>
        /// Creates a connection with the given server using TCP with transport
        /// security.  Methods called will have the same permission/authority of the
        /// web service running on the server.
        /// </summary>
        /// <typeparam name="InterfaceType">The type that describes the callable remote methods.</typeparam>
        /// <param name="uri">The TCP uri, which must be in the form "net.tcp://computername:port" to connect to.</param>
        /// <param name="action">The action to execute with the connection to the server.</param>
        public static void SecureTcpRpc<InterfaceType>(string uri, Action<InterfaceType> action)
            where InterfaceType : class
        {
            ChannelFactory<IWcfRpcChannel> channelFactory = GetSSPITcpClientChannelFactory(uri, null);
            ExecuteRpcAction<InterfaceType>(channelFactory, action, uri);
        }

        /// <summary>
        /// Creates a connection with the given server using TCP with transport
        /// security.  Methods called will have the same permission/authority of the
        /// web service running on the server.
        /// </summary>
        /// <typeparam name="InterfaceType">The type that describes the callable remote methods.</typeparam>
        /// <param name="uri">The TCP uri, which must be in the form net.tcp://computername:port" to connect to.</param>
        /// <param name="spn">The service principal name the server is using, in the form SERVERNAME/user_defined_name.
        /// In most cases, SERVERNAME will be the computer name on the server machine.</param>
        /// <param name="action">The action to execute with the connection to the server.</param>
        public static void SecureTcpRpcWithServicePrincipalName<InterfaceType>(string uri, string spn, Action<InterfaceType> action)
            where InterfaceType : class
        {
            ChannelFactory<IWcfRpcChannel> channelFactory = GetSSPITcpClientChannelFactory(uri, spn);
            ExecuteRpcAction<InterfaceType>(channelFactory, action, uri);
        }

        /// <summary>
        /// Accepts every certificate.
        /// </summary>
        private class SimpleIgnoreValidator : System.IdentityModel.Selectors.X509CertificateValidator
        {
            public SimpleIgnoreValidator()
            {
            }

            public override void Validate(X509Certificate2 certificate)
            {
                return;
            }
        }

        private class SimpleMatchValidator : System.IdentityModel.Selectors.X509CertificateValidator
        {
            private X509Certificate2 m_expectedCert = null;

            public SimpleMatchValidator(X509Certificate2 cert)
            {
                m_expectedCert = cert;
            }

            public override void Validate(X509Certificate2 certificate)
            {
                // The match is on thumbprint alone; a certificate matching it passes regardless of
                // expiry or issuer.
                if (certificate.Thumbprint != m_expectedCert.Thumbprint)
                {
                    throw new System.IdentityModel.Tokens.SecurityTokenValidationException(
                        string.Format("Thumbprint given: {0} does not match expected: {1} from cert with cn: {2}", certificate.Thumbprint, m_expectedCert.Thumbprint, certificate.Subject)
                        );
                }
            }
        }
    }
}
