using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

namespace TaldaNo.Connector.Core.Net
{
    /// <summary>
    /// The Async SSL/TLS Connection Class
    /// Client authentication uses TLS 1.2 when client certificates are given
    /// </summary>
    public class AsyncTcpSslConnection : AsyncTcpConnection
    {
        /// <summary>
        /// This is the ssl stream member 
        /// initialized in the client and server authentication methods
        /// </summary>
        private SslStream m_sslStream = null;
        public SslStream SslStream
        {
            get { return m_sslStream; }
        }

        private ILogger m_logger = CoreLogger.GetLogger(@"AsyncTcpSslConnection");

        public AsyncTcpSslConnection(TcpClient client)
            : base(client)
        {
            this.Client = client;
            RemoteValidationCallback = DefaultRemoteValidationCallback;
        }

        /// <summary>
        /// Constructor for an async ssl tcp connection ONLY for server side operation
        /// to support configurability of various remote validation callbacks
        /// </summary>
        /// <param name="client"></param>
        /// <param name="owner"></param>
        public AsyncTcpSslConnection(TcpClient client, AsyncTcpSslServer owner)
            : base(client, owner)
        {
            RemoteValidationCallback = DefaultRemoteValidationCallback;
        }

        /// <summary>
        /// Method to authenticate the ssl stream as a client, 
        /// tls session authentication is negotiated here
        /// without client certificates
        /// </summary>
        /// <param name="targetHostname"></param>
        /// <param name="completeAction"></param>
        public void BeginAuthenticateAsClient(string targetHostname, Action<Exception> completeAction)
        {
            BeginAuthenticateAsClient(targetHostname, completeAction, null);
        }

        /// <summary>
        /// Method to authenticate the ssl stream as a client, 
        /// tls session authentication is negotiated here
        /// The remote certificate is checked by the remote validation callback
        /// </summary>
        /// <param name="targetHostName"></param>
        /// <param name="completeAction"></param>
        /// <param name="clientCerts"></param>
        public void BeginAuthenticateAsClient(string targetHostName, Action<Exception> completeAction, List<X509Certificate> clientCerts)
        {
            // The stream is created with leaveInnerStreamOpen set to true, so disposing it does
            // not close the TcpClient's network stream. Closing that is left to base.Disconnect.
            try
            {
                //declare our ssl stream
                m_sslStream = new SslStream(Client.GetStream(), true, InvokeRemoteValidationCallback);

                //use the ssl stream to auth the connection as a client
                if (clientCerts == null)
                {
                    // Without client certificates the protocol versions are left to the platform
                    // default. The blocking variant pins TLS 1.2 in the same case.
                    m_sslStream.BeginAuthenticateAsClient(targetHostName, EndAuthAsClient, completeAction);
                }
                else
                {
                    //build the x509 certificate collection passed by the user
                    X509Certificate2Collection certList = new X509Certificate2Collection();
                    foreach (var item in clientCerts)
                    {
                        certList.Add(item);
                    }

                    // A non-null but empty list still takes this branch, so it pins TLS 1.2 while
                    // sending no client certificate. Certificate revocation is not checked.
                    m_sslStream.BeginAuthenticateAsClient(targetHostName, certList, SslProtocols.Tls12, false, EndAuthAsClient, completeAction);
                }
            }
            catch (Exception ex)
            {
                // The connection is torn down before completeAction runs, so the callback never
                // sees a half-open stream. Here the callback runs on the caller's thread, not the
                // I/O callback thread.
                Disconnect();
                completeAction(ex);
            }
        }

        /// <summary>
        /// Authenticate a server with a known encryption identity and server certificate
        /// </summary>
        /// <param name="serverIdentity"></param>
        /// <param name="completeAction"></param>
        public void BeginAuthenticateAsServer(X509Certificate serverIdentity, Action<Exception> completeAction)
        {
            // This overload accepts TLS 1.0 through 1.2 and does not ask the client for a
            // certificate.
            BeginAuthenticateAsServer(serverIdentity, completeAction, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12);
        }

        /// <summary>
        /// Authenticate a server with a known encryption identity, optionally validating the client certificate
        /// </summary>
        /// <param name="serverIdentity"></param>
        /// <param name="completeAction"></param>
        /// <param name="validateClientCert"></param>
        /// <param name="protocolsSupported"></param>
        public void BeginAuthenticateAsServer(X509Certificate serverIdentity, Action<Exception> completeAction, bool validateClientCert, SslProtocols protocolsSupported)
        {
            try
            {
                // Without client validation, RemoteValidationCallback is never consulted, because
                // no client certificate is requested.
                if (!validateClientCert)
                {
                    //no validation for client
                    m_sslStream = new SslStream(Client.GetStream(), true);
                }
                else
                {
                    //client will be validated
                    m_sslStream = new SslStream(Client.GetStream(), true, InvokeRemoteValidationCallback);
                }

                // validateClientCert also sets whether a client certificate is required.
                // Revocation checking is off.
                m_sslStream.BeginAuthenticateAsServer(serverIdentity, validateClientCert, protocolsSupported, false, EndAuthAsServer, completeAction);
            }
            catch (Exception ex)
            {
                Disconnect();
                completeAction(ex);
            }
        }

        /// <summary>
        /// Begin an async read, using the ssl stream as a proxy for the tcp stream
        /// </summary>
        public override void BeginRead(Byte[] buffer, int offset, int length, Action<int, Exception> finishAction)
        {
            // Valid only after authentication has set the stream. Disconnect resets it to null.
            BeginReadWithStream(SslStream, buffer, offset, length, finishAction);
        }

        /// <summary>
        /// Begin an async write, using the ssl stream as a proxy for the tcp stream
        /// </summary>
        public override void BeginWrite(Byte[] buffer, int offset, int length, Action<Exception> finishAction)
        {
            BeginWriteWithStream(SslStream, buffer, offset, length, finishAction);
        }

        /// <summary>
        /// Method to synchronously authenticate the client
        /// </summary>
        public void BlockingAuthenticateAsClient(string targetHostname)
        {
            BlockingAuthenticateAsClient(targetHostname, null);
        }

        /// <summary>
        /// Method to synchronously authenticate the client
        /// </summary>
        public void BlockingAuthenticateAsClient(string targetHostName, List<X509Certificate> clientCerts)
        {
            try
            {
                //declare our ssl stream
                m_sslStream = new SslStream(Client.GetStream(), true, InvokeRemoteValidationCallback);

                //use the ssl stream to auth the connection as a client
                if (clientCerts == null)
                {
                    m_sslStream.AuthenticateAsClient(targetHostName, null, SslProtocols.Tls12, false);
                }
                else
                {
                    //build the x509 certificate collection passed by the user
                    X509Certificate2Collection certList = new X509Certificate2Collection();
                    foreach (var item in clientCerts)
                    {
                        certList.Add(item);
                    }

                    m_sslStream.AuthenticateAsClient(targetHostName, certList, SslProtocols.Tls12, false);
                }
            }
            catch (Exception)
            {
                // Disconnect runs first, and throw then rethrows the original exception with its
                // stack trace intact.
                Disconnect();
                throw;
            }
        }

        /// <summary>
        /// Any policy error rejects the peer, including a name mismatch or an untrusted chain. The
        /// subject is logged as null when no certificate was sent.
        /// </summary>
        private Boolean DefaultRemoteValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            //any error prevents a successful cert validation
            if (errors != SslPolicyErrors.None)
            {
                if (!SuppressLogging)
                {
                    m_logger.DebugFormat(@"Remote certificate {0} error: {1}", certificate != null ? certificate.Subject : null, errors);
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Exceptions are caught and only logged, so callers on failure paths can call this without
        /// masking their own exception.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (!SuppressLogging)
                {
                    m_logger.DebugFormat(@"Disconnecting");
                }

                //base disconnect
                base.Disconnect();

                //dispose the ssl if created
                if (m_sslStream != null)
                {
                    if (!SuppressLogging)
                    {
                        m_logger.DebugFormat(@"Disposing ssl stream as well");
                    }

                    m_sslStream.Dispose();
                    // Clearing the field makes a repeated Disconnect skip the dispose.
                    m_sslStream = null;
                }
            }
            catch (Exception e)
            {
                if (!SuppressLogging)
                {
                    m_logger.ErrorFormat(@"Disconnect may be complete, but threw an exception: {0}", e);
                }
            }
        }

        private void EndAuthAsClient(IAsyncResult result)
        {
            // The completion action travels as the async state passed to the Begin call.
            Action<Exception> fc = (Action<Exception>)result.AsyncState;

            try
            {
                m_sslStream.EndAuthenticateAsClient(result);
                fc(null);
            }
            catch (Exception ex)
            {
                // A failed handshake leaves the connection disconnected before the caller is told.
                // m_sslStream is then null.
                Disconnect();
                fc(ex);
            }
        }

        private void EndAuthAsServer(IAsyncResult result)
        {
            Action<Exception> fc = (Action<Exception>)result.AsyncState;

            try
            {
                m_sslStream.EndAuthenticateAsServer(result);
                fc(null);
            }
            catch (Exception ex)
            {
                Disconnect();
                fc(ex);
            }
        }

        /// <summary>
        /// Both constructors install the default, so this fallback applies only when a caller has
        /// set the field to null.
        /// </summary>
        private Boolean InvokeRemoteValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            //use the custom validation callback if one was set
            if (RemoteValidationCallback == null)
            {
                return DefaultRemoteValidationCallback(sender, certificate, chain, errors);
            }

            return RemoteValidationCallback(sender, certificate, chain, errors);
        }

        /// <summary>
        /// The field is read at each validation, so it must be set before the handshake starts to
        /// take effect.
        /// </summary>
        public Func<Object, X509Certificate, X509Chain, SslPolicyErrors, Boolean> RemoteValidationCallback = null;
    }
}
