using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TaldaNo.Connector.Core.Net
{
    /// <summary>
    /// Listens on an endpoint and keeps the list of connected clients; every accepted client is
    /// handed to AcceptTcpClientEnd, after which the server accepts the next one.
    /// </summary>
    public class AsyncTcpServer
    {
        protected TcpListener m_tcpListener;

        /// <summary>
        /// Connected clients, changed with Interlocked.
        /// </summary>
        protected int m_connectedClients;

        /// <summary>
        /// Connections that are fully set up, guarded by locking the list itself.
        /// </summary>
        protected List<AsyncTcpConnection> m_clientsList = new List<AsyncTcpConnection>();

        protected ILogger m_logger = CoreLogger.GetLogger("AsyncTcpServer");

        private volatile bool m_listening;

        public AsyncTcpServer(IPEndPoint endpoint)
        {
            m_tcpListener = new TcpListener(endpoint);
        }

        public int ClientCount
        {
            get { return Volatile.Read(ref m_connectedClients); }
        }

        /// <summary>
        /// Starts listening and accepting clients.
        /// </summary>
        public void Start()
        {
            m_tcpListener.Start();
            m_listening = true;
            m_logger.DebugFormat("Listening on {0}", m_tcpListener.LocalEndpoint);
            BeginAcceptTcpClient();
        }

        /// <summary>
        /// Stops listening and disconnects every client in the list.
        /// </summary>
        public void Stop()
        {
            m_listening = false;
            m_tcpListener.Stop();

            AsyncTcpConnection[] clients;
            lock (m_clientsList)
            {
                clients = m_clientsList.ToArray();
            }

            // Disconnect calls DropClient, which takes the list lock again.
            foreach (AsyncTcpConnection client in clients)
            {
                client.Disconnect();
            }
        }

        /// <summary>
        /// Removes a disconnected client; only a client still in the list is counted down, so
        /// repeated calls for one connection count once.
        /// </summary>
        public void DropClient(AsyncTcpConnection client)
        {
            bool removed;
            lock (m_clientsList)
            {
                removed = m_clientsList.Remove(client);
            }

            if (removed)
            {
                Interlocked.Decrement(ref m_connectedClients);
                m_logger.DebugFormat("Client dropped, count => {0}", ClientCount);
            }
        }

        /// <summary>
        /// Takes the accepted client as a plain connection and adds it to the list.
        /// </summary>
        protected virtual void AcceptTcpClientEnd(IAsyncResult result)
        {
            try
            {
                TcpClient newTcpClient = m_tcpListener.EndAcceptTcpClient(result);
                newTcpClient.NoDelay = true;

                AsyncTcpConnection connection = new AsyncTcpConnection(newTcpClient, this);
                lock (m_clientsList)
                {
                    m_clientsList.Add(connection);
                }
                Interlocked.Increment(ref m_connectedClients);

                m_logger.DebugFormat("New client {0} accepted, count => {1}", newTcpClient.Client.RemoteEndPoint, ClientCount);
            }
            catch (Exception ex)
            {
                m_logger.ErrorFormat("Error while accepting new client: {0}", ex);
            }
        }

        private void BeginAcceptTcpClient()
        {
            try
            {
                m_tcpListener.BeginAcceptTcpClient(AcceptTcpClientCallback, null);
            }
            catch (Exception ex)
            {
                m_logger.ErrorFormat("Unable to accept clients: {0}", ex);
            }
        }

        private void AcceptTcpClientCallback(IAsyncResult result)
        {
            // Stop completes the pending accept; there is no client to take then.
            if (!m_listening)
                return;

            AcceptTcpClientEnd(result);
            BeginAcceptTcpClient();
        }
    }
}
