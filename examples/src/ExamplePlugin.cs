/*
 * Implements the plug-in lifecycle as a demonstration. Start starts Quartz's default scheduler and
 * registers a two-second heartbeat job; when an rpcUri argument is present, it also opens a WCF
 * host. Stop disposes the job manager and closes the host. The two instance fields hold all of the
 * state and are null before Start and after Stop. The other callbacks only log.
 */
using System;
using System.Linq;
using System.ServiceModel;
using log4net;
using Quartz.Impl;
using TaldaNo.Connector.Core.Interfaces;
using TaldaNo.Connector.Rpc;
using ZENMEZO.Core.Helpers.Quartz;
using ZENMEZO.ServiceModel.Service;

namespace ZENMEZO.Examples
{
    /// <summary>
    /// Example ICSEService: logs every call it gets and, while started, a heartbeat every few
    /// seconds from a recurring job on Quartz's default scheduler. Given rpcUri=net.tcp://HOST:PORT/PATH
    /// it also serves PingController (IPingable) over insecure net.tcp JSON-RPC while started.
    /// </summary>
    public class ExamplePlugin : ICSEService
    {
        private static readonly ILog s_logger = LogManager.GetLogger("ExamplePlugin");
        private BackgroundJobManager m_jobs;
        private ServiceHost m_rpcHost;

        public void Start(string[] args)
        {
            s_logger.InfoFormat("Start({0})", string.Join(" ", args ?? new string[0]));
            // Quartz's API is asynchronous. GetResult blocks until the scheduler exists and has
            // started, so the job is added to a running scheduler.
            var scheduler = StdSchedulerFactory.GetDefaultScheduler().GetAwaiter().GetResult();
            scheduler.Start().GetAwaiter().GetResult();
            m_jobs = new BackgroundJobManager(scheduler, "ExamplePlugin");
            m_jobs.AddInfiniteJob("Heartbeat", TimeSpan.FromSeconds(2), () => s_logger.Info("Heartbeat"));
            string rpcUri = (args ?? new string[0]).Where(a => a.StartsWith("rpcUri=")).Select(a => a.Substring("rpcUri=".Length)).FirstOrDefault();
            if (!string.IsNullOrEmpty(rpcUri))
            {
                m_rpcHost = TcpWcfHost.GetInsecureServiceHost(rpcUri);
                m_rpcHost.Open();
                s_logger.InfoFormat("RPC host listening at {0}", rpcUri);
            }
        }

        public void Stop()
        {
            s_logger.Info("Stop()");
            // The null checks let Stop run before Start or run twice. Nulling the fields lets a
            // later Start create fresh ones.
            m_jobs?.Dispose();
            m_jobs = null;
            m_rpcHost?.Close();
            m_rpcHost = null;
        }

        public void Pause()
        {
            s_logger.Info("Pause()");
        }

        public void Continue()
        {
            s_logger.Info("Continue()");
        }

        public void Shutdown()
        {
            s_logger.Info("Shutdown()");
        }

        public bool PowerEvent(PowerChangeEvent powerEvent)
        {
            s_logger.InfoFormat("PowerEvent({0})", powerEvent);
            // Always true, so power requests are never refused.
            return true;
        }

        public void SessionChange(SessionChangeEvent sessionEvent, int sessionId)
        {
            s_logger.InfoFormat("SessionChange({0}, {1})", sessionEvent, sessionId);
        }

        public void WebEvent(WebEvent eventType, object sender, EventArgs args)
        {
            s_logger.InfoFormat("WebEvent({0}, {1}, {2})", eventType, sender, args);
        }
    }

    /// <summary>
    /// Answers IPingable calls that reach the plug-in's RPC host; anyone may ping.
    /// </summary>
    public class PingController : RpcController, IPingable
    {
        /// <summary>
        /// Empty, so no call is rejected here.
        /// </summary>
        public override void Authorize(RpcContext context)
        {
        }

        [RpcCallBehavior(AllowAnonymous = true)]
        public bool Ping()
        {
            return true;
        }
    }
}
