using System.Configuration.Install;
using System.ServiceProcess;
using ZENMEZO.ServiceModel.Service;
using TaldaNo.Connector.Core;

namespace ZENMEZO.ServiceModel.Hosting
{
    /// <summary>
    /// Adapter that lets the Service Control Manager drive a ZENMEZOServiceHost; every callback is
    /// handed to the host before the ServiceBase default runs.
    /// </summary>
    internal class BootstrapService : ServiceBase
    {
        ZENMEZOServiceHost Bootstrap;

        public BootstrapService(string serviceName, ZENMEZOServiceHost bootstrapHost)
        {
            // we are taking in the already constructed ServiceHost, and making sure our service is properly
            // configured in accordance with the wrapped goodies.
            Bootstrap = bootstrapHost;

            ServiceName = serviceName;
            // Each Can* flag decides which control requests the SCM will deliver, so clearing one
            // silently stops the matching forwarder below from ever being called.
            CanHandlePowerEvent = true;
            CanHandleSessionChangeEvent = true;
            CanPauseAndContinue = true;
            CanShutdown = true;
            CanStop = true;
        }

        #region Event Forwarders
        protected override void OnContinue()
        {
            Bootstrap.Continue();
            base.OnContinue();
        }

        protected override void OnPause()
        {
            Bootstrap.Pause();
            base.OnPause();
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            // A false result means at least one hosted service refused the power request;
            // returning false passes that refusal on without running the base handler.
            if (!Bootstrap.PowerEvent(powerStatus))
                return false;

            return base.OnPowerEvent(powerStatus);
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            Bootstrap.SessionChange(changeDescription);
            base.OnSessionChange(changeDescription);
        }

        protected override void OnShutdown()
        {
            Bootstrap.Shutdown();
            base.OnShutdown();
        }

        protected override void OnStart(string[] args)
        {
            Bootstrap.Start(args);
            base.OnStart(args);
        }

        protected override void OnStop()
        {
            Bootstrap.Stop();
            base.OnStop();
        }
        #endregion
    }
}
