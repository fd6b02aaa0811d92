using System;
using System.Threading;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

namespace TaldaNo.Connector.Core.Net
{
    public class AsyncTcpSslServer : AsyncTcpServer
    {
        /// <summary>
        /// This function will be called back every time a client is authenticated and accepted
        /// </summary>
        private Action<AsyncTcpSslConnection> m_newSslConnectionCallback;

        /// <summary>
        /// val for ssl/tls client auth
        /// </summary>
        public Boolean ValidateClients {
            get; set; 
        }

        /// <summary>
        /// our server's ssl auth certificate
        /// </summary>
        private X509Certificate2 m_serverCertificate;

        /// <summary>
        /// The remote SSL/TLS client goes through these steps to get validated:
        ///
        /// 1. Client requests connectionfrom server
        /// 2. Server sends server's cert
        /// 3. Client sends client's cert
        /// 4. Server has to use callback to validate the remote client's cert in order to trust them
        ///    5. if the cert is invalid, complete the auth process with an error
        ///    6. else, add the new client to the list and inform the caller
        /// </summary>
        public Func<Object, X509Certificate, X509Chain, SslPolicyErrors, Boolean> ClientValidationCallback = null;

        public AsyncTcpSslServer(IPEndPoint endpoint, Action<AsyncTcpSslConnection> newConnectionCallback, X509Certificate2 serverCert)
            : base(endpoint)
        {
            //set our ssl member vars
            m_newSslConnectionCallback = newConnectionCallback;
            m_serverCertificate = serverCert;
        }

        /// <summary>
        /// Overridding server tcp function to generate an Ssl connection to test for ssl auth and tls negotiation
        /// </summary>
        /// <param name="result"></param>
        protected override void AcceptTcpClientEnd(IAsyncResult result)
        {
            try
            {
                //Get the client connection
                TcpClient newTcpClient = m_tcpListener.EndAcceptTcpClient(result);

                //disable send coalescing for this client
                newTcpClient.NoDelay = true;

                //increment the global client count since we've already accepted
                Interlocked.Increment(ref m_connectedClients);

                m_logger.DebugFormat(@"New client {0} accepted, count => {1}", newTcpClient.Client.RemoteEndPoint, ClientCount);

                //setup our connection object
                AsyncTcpSslConnection connection = new AsyncTcpSslConnection(newTcpClient, this);

                //assume no errors for these ssl related connections since there's more to do before connected
                connection.SetConnected(true);

                //set the cert remote validation method for the TLS negotiation process
                connection.RemoteValidationCallback = ClientValidationCallback;

                //set once the connection is in our list; from then on DropClient counts it down
                Boolean added = false;

                //start the ssl server authentication here,
                //this one isn't fully connected until the SSL/TLS negotiation
                connection.BeginAuthenticateAsServer(m_serverCertificate, ex =>
                {
                    //complete the auth negotation here, this will be our NewConnectionAccept for encrypted connections
                    if (ex != null)
                    {
                        m_logger.ErrorFormat(@"Error during auth negotiation for new client: {0}", ex);
                        //this connection isn't acceptable, so bring down and clean up this connection;
                        //one never added to our list is not counted down by DropClient
                        connection.Disconnect();
                        if (!added) Interlocked.Decrement(ref m_connectedClients);
                    }
                    else
                    {
                        lock(m_clientsList) {
                            //add this client to the server's list
                            m_clientsList.Add(connection);
                            added = true;
                        }

                        if (m_newSslConnectionCallback != null)
                        {
                            //call the new connection callback to handle this connection
                            m_newSslConnectionCallback(connection);
                        }

                        m_logger.DebugFormat(@"New client {0} accepted and authenticated, count => {1}", newTcpClient.Client.RemoteEndPoint, ClientCount);
                    }
                }, ValidateClients, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12);

            }
            catch (Exception ex)
            {
                m_logger.ErrorFormat(@"Error while accepting new client: {0}", ex);
            }
        }
    }
}
