using Castle.DynamicProxy;
using System;
using System.ServiceModel;

namespace TaldaNo.Connector.Rpc
{
    /// <summary>
    /// A wrapper object that is returned from client-side rpc calls.  This should be
    /// disposed of after a client call to prevent leakage.
    /// </summary>
    public class WcfClientWrapper<InterfaceType> : IDisposable
    {
        /// <summary>
        /// The WCF client.
        /// </summary>
        public WcfClient Client
        {
            get;
            set;
        }
        /// <summary>
        /// Indiates whether the factory should be discarded when this wrapper object
        /// is closed.  False indicates that the factory should remain open for later
        /// use.
        /// </summary>
        public bool DisposeFactory
        {
            get;
            set;
        }
        public ChannelFactory<IWcfRpcChannel> Factory
        {
            get;
            set;
        }
        public InterfaceType Interface
        {
            get;
            set;
        }

        private bool m_disposed = false;
        public void Dispose()
        {
            // Repeated Dispose calls do nothing after the first.
            if (!m_disposed)
            {
                m_disposed = true;
                //first try to close things programatically in the right order
                if (Client != null)
                {
                    try
                    {
                        ((ICommunicationObject)Client.Channel).Close();
                    }
                    catch
                    {
                        try
                        {
                            // Close can throw on a faulted channel; Abort then drops it without a
                            // graceful shutdown.
                            Client.Channel.Abort();
                        }
                        catch
                        {
                            //only do this once
                        }
                    }
                }
                // The channel is closed before its factory, since closing the factory first would
                // tear down the channel under it.
                if (Factory != null && DisposeFactory)
                {
                    try
                    {
                        Factory.Close();
                    }
                    catch
                    {
                        try
                        {
                            Factory.Abort();
                        }
                        catch
                        {
                            //only do this once
                        }
                    }
                }
            }
        }
    }
}
