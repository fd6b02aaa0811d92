/*
 * Defines the callbacks a hosted plug-in receives across a service lifecycle: start with
 * arguments, stop, pause, continue and shutdown. It also carries power, session and web
 * notifications, along with the enums those notifications use.
 */
using System;

namespace ZENMEZO.ServiceModel.Service
{
    /// <summary>
    /// A plug-in that ZENMEZOServiceHost loads and drives through the service's lifecycle.
    /// </summary>
    public interface ICSEService
    {
        void Start(string[] args);

        void Stop();

        void Pause();

        void Continue();

        void Shutdown();

        /// <summary>
        /// Returns false to refuse the power request.
        /// </summary>
        bool PowerEvent(PowerChangeEvent powerEvent);

        void SessionChange(SessionChangeEvent sessionEvent, int sessionId);

        void WebEvent(WebEvent eventType, object sender, EventArgs args);
    }

    /// <summary>
    /// Unknown is declared first, so it has the value 0 and is what an unset field holds.
    /// </summary>
    public enum PowerChangeEvent
    {
        Unknown,
        QuerySuspend,
        QuerySuspendFailed,
        Suspend,
        ResumeCritical,
        ResumeAutomatic,
        ResumeSuspend,
        BatteryLow,
        PowerStatusChange,
        OEMEvent,
    }

    /// <summary>
    /// Unknown is declared first here too, so it is 0 and the default.
    /// </summary>
    public enum SessionChangeEvent
    {
        Unknown,
        ConsoleConnect,
        ConsoleDisconnect,
        RemoteConnect,
        RemoteDisconnect,
        SessionLogon,
        SessionLogoff,
        SessionLock,
        SessionUnlock,
        SessionRemoteControl,
    }

    public enum WebEvent
    {
    }
}
