/*
 * Hosts a set of ICSEService plugins and runs them as a Windows service, as a console process, or
 * as a headless process that never returns, chosen by command-line arguments. Run is the entry
 * point: it handles install and uninstall through System.Configuration.Install, collects
 * pluginDir= and startMode= arguments, and dispatches to one of three start paths. Each start path
 * reaches Start, which hooks assembly resolution, optionally configures log4net and a Quartz
 * scheduler, loads services from the plugin directories when none were supplied, and starts them.
 * Lifecycle calls fan out to every service through InvokeServices; in service mode they arrive
 * from BootstrapService forwarding Service Control Manager callbacks.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using ZENMEZO.ServiceModel.Service;
using TaldaNo.Connector.Core;
using log4net.Config;
using ZENMEZO.Core.Helpers.Log4net;
using Quartz;
using Quartz.Impl;
using log4net;

namespace ZENMEZO.ServiceModel.Hosting
{
    public class ZENMEZOServiceHost
    {
        #region Nested types
        /// <summary>
        /// Service account requested at install time; converted to a ServiceAccount by
        /// AccountTypeToServiceAccount.
        /// </summary>
        public enum AccountType
        {
            LocalService,
            NetworkService,
            LocalSystem,
            /// <summary>
            /// Runs under the account given by Username and Password.
            /// </summary>
            User
        }

        /// <summary>
        /// Install-time start type, converted to a ServiceStartMode by ModeToStartType.
        /// </summary>
        public enum Mode
        {
            Automatic,
            Manual,
            Disabled,
        }

        /// <summary>
        /// Selected by a startMode= argument in Run; Auto is used when none is given or it fails to
        /// parse.
        /// </summary>
        private enum StartMode
        {
            Auto,
            Direct,
            Service,
            NonInteractive,
            Interactive,
        }
        #endregion 

        #region Static Fields
        /// <summary>
        /// Static logger used by the static assembly-resolution helpers, which cannot reach the
        /// instance logger.
        /// </summary>
        private static ILog s_logger = LogManager.GetLogger("ZENMEZOServiceHost");
        #endregion

        #region Fields
        private string m_defaultLog4netConfig = "log4net.config";
        private List<string> m_pluginDirs = new List<string>();
        private ILog m_logger = LogManager.GetLogger("ZENMEZOServiceHost");
        /// <summary>
        /// When still empty at Start, this is replaced by the plugin factory's instances; a list
        /// assigned through Services beforehand is used as is.
        /// </summary>
        private IList<ICSEService> m_services = new List<ICSEService>();
        /// <summary>
        /// Created and started in Start only when InitScheduler is true; shut down and cleared in
        /// Stop.
        /// </summary>
        private IScheduler m_scheduler;
        private PluginFactory<ICSEService> m_pluginFactory;
        #endregion

        #region Ctors
        /// <summary>
        /// These defaults feed the installer, so a caller must change them before calling Run with
        /// "install".
        /// </summary>
        public ZENMEZOServiceHost()
        {
            AutoConfigureLog4Net = true;
            StartType = Mode.Manual;
            Account = AccountType.LocalSystem;
            Log4NetLogger.RegisterAsCoreLogger();
        }
        #endregion Ctors

        #region Properties

        public AccountType Account
        {
            get;
            set;
        }

        public bool AutoConfigureLog4Net
        {
            get;
            set;
        }

        /// <summary>
        /// File name resolved against EnvironmentConfig.DefaultWorkingFolder when Start configures
        /// log4net.
        /// </summary>
        public string DefaultLog4netConfig
        {
            get { return m_defaultLog4netConfig; }
            set { m_defaultLog4netConfig = value; }
        }
        public string Description
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// When true, Start creates and starts a Quartz scheduler that Stop later shuts down.
        /// </summary>
        public bool InitScheduler
        {
            get { return m_initScheduler; }
            set { m_initScheduler = value; }
        }

        /// <summary>
        /// Builds a new list of type names on each call, so changing it does not affect the hosted
        /// services.
        /// </summary>
        public List<string> LoadedPlugins
        {
            get
            {
                List<string> ret = new List<string>();
                foreach (ICSEService service in m_services)
                {
                    ret.Add(service.GetType().ToString());
                }
                return ret;
            }
        }

        public string Password
        {
            get;
            set;
        }

        /// <summary>
        /// Read by Start to build the plugin factory, so directories added after Start have no
        /// effect on the loaded services.
        /// </summary>
        public List<string> PluginDirectories
        {
            get { return m_pluginDirs; }
            set { m_pluginDirs = value; }
        }
        private bool m_initScheduler;

        public string ServiceName
        {
            get;
            set;
        }

        /// <summary>
        /// Assigning a non-empty list before Start makes Start skip plugin discovery and host
        /// exactly these services.
        /// </summary>
        public IList<ICSEService> Services
        {
            get
            {                
                return m_services;
            }
            set
            {                
                m_services = value;        
            }
        }

        public Mode StartType
        {
            get;
            set;
        }

        public string Username
        {
            get;
            set;
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Skips a directory already in the list, so adding the same path twice leaves one entry.
        /// </summary>
        public void AddPluginDirectory(string pluginDirectory)
        {
            if (!m_pluginDirs.Contains(pluginDirectory))
            {
                m_pluginDirs.Add(pluginDirectory);
            }
        }
        public void Continue()
        {
            InvokeServices((service) => { m_logger.DebugFormat("Continue service {0}, Version: {1}, Assembly: {2}", service.GetType().FullName, service.GetType().Assembly.GetName().Version, service.GetType().Assembly.Location); service.Continue(); });
        }

        public void Pause()
        {
            InvokeServices((service) => { m_logger.DebugFormat("Pause service {0}, Version: {1}, Assembly: {2}", service.GetType().FullName, service.GetType().Assembly.GetName().Version, service.GetType().Assembly.Location); service.Pause(); });
        }

        /// <summary>
        /// Every service is asked, because &amp;= always evaluates its right side; one false answer
        /// makes the result false. A service that throws leaves the result unchanged.
        /// BootstrapService returns false to the Service Control Manager without calling the base
        /// handler when this is false.
        /// </summary>
        public bool PowerEvent(PowerBroadcastStatus powerStatus)
        {
            bool ret = true;
            InvokeServices((service) => { m_logger.DebugFormat("PowerEvent for service {0}, Version: {1}, Assembly: {2}", service.GetType().FullName, service.GetType().Assembly.GetName().Version, service.GetType().Assembly.Location); ret &= service.PowerEvent(PowerBroadcastStatusToPowerChangeEvent(powerStatus)); });
            return ret;
        }

        /// <summary>
        /// AssemblyResolve handler registered by Start. It turns the requested assembly name into a
        /// file name and probes three folders in turn, returning the first assembly that loads, or
        /// null so the runtime reports the failure as usual.
        /// </summary>
        private static Assembly ResolvePluginDependencies(object sender, ResolveEventArgs args)
        {
            try
            {
                s_logger.DebugFormat("Asked to resolve: {0} by {1} with CWD: {2}", args.Name, args.RequestingAssembly != null ? args.RequestingAssembly.FullName : "Unknown", Directory.GetCurrentDirectory());
                int idx = args.Name.IndexOf(",");
                string dependencyFile = (idx > 0 ? args.Name.Substring(0, idx) : args.Name) + ".dll";

                //check current working Dir
                string tryLocation = Path.Combine(Directory.GetCurrentDirectory(), dependencyFile);
                s_logger.DebugFormat("File {0} combined with cwd to find: {1}", dependencyFile, tryLocation);
                Assembly dependency = TryLoadDependency(tryLocation);
                if (dependency == null)
                {
                    // check Code Base Dir
                    tryLocation = Assembly.GetExecutingAssembly().CodeBase ?? Assembly.GetExecutingAssembly().Location;
                    if (tryLocation != null)
                    {
                        tryLocation = Path.Combine(Path.GetDirectoryName(new Uri(tryLocation).LocalPath), dependencyFile);
                        s_logger.DebugFormat("File {0} combined with codebase to find: {1}", dependencyFile, tryLocation);
                        dependency = TryLoadDependency(tryLocation);
                    }
                }
                if (dependency == null)
                {
                    // check App Domain base dir
                    tryLocation = AppDomain.CurrentDomain.BaseDirectory;
                    // GetDirectoryName of a path ending in a separator returns that same folder;
                    // without the trailing separator it would drop the last folder.
                    tryLocation = Path.Combine(Path.GetDirectoryName(tryLocation), dependencyFile);
                    s_logger.DebugFormat("File {0} combined with app domain base to find: {1}", dependencyFile, tryLocation);
                    dependency = TryLoadDependency(tryLocation);
                }

                return dependency;
            }
            catch (Exception e)
            {
                // Any exception is logged and turned into null so a probing failure does not
                // escape into the runtime's load.
                s_logger.ErrorFormat("Unable to load {0} => {1}", args.Name, e);
                return null;
            }
        }

        /// <summary>
        /// Install and uninstall are checked first and end the call without starting anything, even
        /// when other arguments are present.
        /// </summary>
        public void Run(string[] args)
        {
            StartMode mode = StartMode.Auto;

            if (args != null && args.Contains("install"))
            {
                DoInstall(true);
                return;
            }

            if (args != null && args.Contains("uninstall"))
            {
                DoInstall(false);
                return;
            }

            if (args != null)
            {
                foreach (string arg in args)
                {
                    // Unlike AddPluginDirectory, entries from arguments are appended without a
                    // duplicate check; an empty value after "=" is ignored.
                    if (arg.StartsWith("pluginDir="))
                    {
                        string pluginDir = arg.Substring(arg.IndexOf('=') + 1);
                        if (!string.IsNullOrEmpty(pluginDir))
                        {
                            m_pluginDirs.Add(pluginDir);
                        }
                    }
                    else if (arg.StartsWith("startMode="))
                    {
                        string modeString = arg.Substring(arg.IndexOf('=') + 1);
                        StartMode sMode;
                        // Parsing ignores case and also accepts numbers, so
                        // "startMode=interactive" selects Interactive and "startMode=2" selects
                        // Service; a number outside the enum, such as "9", parses and falls to the
                        // default branch.
                        if (!string.IsNullOrEmpty(modeString) && Enum.TryParse<StartMode>(modeString, true, out sMode))
                        {
                            mode = sMode;
                        }
                    }
                }
            }

            switch (mode)
            {
                // Auto and the default branch start a Windows service when there is no interactive
                // user, while Direct keeps running in-process instead.
                case StartMode.Auto:
                    if (Environment.UserInteractive)
                    {
                        StartAsInteractive(args);
                    }
                    else
                    {
                        StartService(args);
                    }
                    break;
                case StartMode.Direct:
                    if (Environment.UserInteractive)
                    {
                        StartAsInteractive(args);
                    }
                    else
                    {
                        StartAsNonInteractive(args);
                    }
                    break;
                case StartMode.Service:
                    StartService(args);
                    break;
                case StartMode.NonInteractive:
                    StartAsNonInteractive(args);
                    break;
                case StartMode.Interactive:
                    StartAsInteractive(args);
                    break;
                default:
                    if (Environment.UserInteractive)
                    {
                        StartAsInteractive(args);
                    }
                    else
                    {
                        StartService(args);
                    }
                    break;
            }
        }

        public void SessionChange(SessionChangeDescription changeDescription)
        {
            InvokeServices((service) => { m_logger.DebugFormat("SessionChange notification for service {0}, Version: {1}, Assembly: {2}", service.GetType().FullName, service.GetType().Assembly.GetName().Version, service.GetType().Assembly.Location); service.SessionChange(SessionChangeReasonToSessionChangeEvent(changeDescription), changeDescription.SessionId); });
        }

        public void Shutdown()
        {
            InvokeServices((service) => { m_logger.DebugFormat("Shutdown service {0}, Version: {1}, Assembly: {2}", service.GetType().FullName, service.GetType().Assembly.GetName().Version, service.GetType().Assembly.Location); service.Shutdown(); });
        }

        /// <summary>
        /// Starts without rethrowing, so a failing service is logged and the remaining services
        /// still start.
        /// </summary>
        public void Start(string[] args)
        {
            Start(args, false);
        }

        public void Start(string[] args, bool throwOnServiceInvocation)
        {
            // Registered on every call to Start, before any plugin loads, so dependencies of
            // plugin assemblies can be found.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolvePluginDependencies);

            if (AutoConfigureLog4Net)
            {
                // ConfigureAndWatch reloads the log4net configuration whenever the file changes.
                XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(TaldaNo.Connector.Core.EnvironmentConfig.DefaultWorkingFolder, DefaultLog4netConfig)));
            }

            if (m_initScheduler)
            {
                // Quartz's asynchronous calls are waited on synchronously, so Start returns only
                // after the scheduler is running.
                m_scheduler = (new StdSchedulerFactory()).GetScheduler().GetAwaiter().GetResult();
                m_scheduler.Start().GetAwaiter().GetResult();
            }

            if (m_services.Count == 0)
            {
                m_pluginFactory = new PluginFactory<ICSEService>(m_pluginDirs);
                m_services = m_pluginFactory.Instances;
            }
            
            // With throwOnServiceInvocation true, the first failing service aborts the loop and
            // later services are never started.
            InvokeServices(throwOnServiceInvocation, (service) => { m_logger.DebugFormat("Starting service {0}, Version: {1}, Assembly: {2}", service.GetType().FullName, service.GetType().Assembly.GetName().Version, service.GetType().Assembly.Location); service.Start(args); });
        }

        private void StartAsInteractive(string[] args)
        {
            // Ctrl+C then arrives as a key press instead of ending the process, so the loop below
            // can leave normally and the finally block runs Stop.
            Console.TreatControlCAsInput = true;

            Start(args);

            Console.WriteLine("Press CTRL+C to shutdown, or Ctrl+X to terminate...");
            try
            {
                while (true)
                {
                    ConsoleKeyInfo Key = Console.ReadKey(true);

                    if ((Key.Modifiers & ConsoleModifiers.Control) != 0 && Key.Key == ConsoleKey.C)
                    {
                        break;
                    }

                    // Q with or without modifiers also leaves the loop; the return still passes
                    // through the finally block, so Stop runs.
                    if (Key.Key == ConsoleKey.Q)
                    {
                        return; // typically irrelevant - just to aid completeness...
                    }

                    if ((Key.Modifiers & ConsoleModifiers.Control) != 0)
                    {
                        if (Key.Key == ConsoleKey.X)
                        {
                            // Environment.Exit ends the process without running the finally block,
                            // so services are not stopped on Ctrl+X.
                            Environment.Exit(1);
                        }
                    }
                }
            }
            finally
            {
                Stop();
            }
        }

        private void StartAsNonInteractive(string[] args)
        {
            Start(args);
            // Keeps the process alive after services start, since nothing here would otherwise
            // hold the main thread.
            Thread.Sleep(Timeout.Infinite);
        }

        private void StartService(string[] args)
        {
            // Blocks until the service stops; the Service Control Manager then drives Start, Stop
            // and the other callbacks on this host through BootstrapService.
            ServiceBase.Run(new ServiceBase[] { new BootstrapService(ServiceName, this) });
        }

        public void Stop()
        {
            // Services are stopped before the scheduler, so jobs are shut down after the services
            // that scheduled them have had their Stop call.
            InvokeServices((service) => { m_logger.DebugFormat("Stop service {0}, Version: {1}, Assembly: {2}", service.GetType().FullName, service.GetType().Assembly.GetName().Version, service.GetType().Assembly.Location); service.Stop(); });
            // Shutdown(true) waits for running jobs to finish; clearing the field makes a second
            // Stop skip the scheduler. Errors are logged by message only and not rethrown.
            try { if (m_scheduler != null) { m_scheduler.Shutdown(true).GetAwaiter().GetResult(); m_scheduler = null; m_logger.Debug("Shut down Job Scheduler successfully."); } }
            catch (Exception ex) { m_logger.Error("Job Scheduler shut down thrown exception. error = " + ex.Message); }
        }

        /// <summary>
        /// Returns null when the path is null, the file is missing or loading throws, which lets
        /// the caller try the next folder.
        /// </summary>
        private static Assembly TryLoadDependency(string path)
        {
            Assembly dependency = null;
            if (path != null && File.Exists(path))
            {
                s_logger.DebugFormat("Request resolves and file {0} exists, loading", path);
                try
                {
                    // LoadFile loads from this exact path rather than through the normal probing
                    // rules.
                    dependency = Assembly.LoadFile(path);
                }
                catch (Exception e)
                {
                    s_logger.ErrorFormat("Failed during Assembly.LoadFile on {0} => {1}", path, e);
                }
            }
            return dependency;
        }

        /// <summary>
        /// Forwards without the per-call debug log the other fan-out methods write; failures are
        /// still logged and swallowed.
        /// </summary>
        public void WebEvent(WebEvent eventType, object sender, EventArgs args)
        {
            InvokeServices((service) => { service.WebEvent(eventType, sender, args); });
        }

        /// <summary>
        /// Calls action on each service in list order; an exception is logged with the service's
        /// type, assembly location and version, and is rethrown only when rethrowExceptions is
        /// true, which stops the remaining services from being invoked.
        /// </summary>
        private void InvokeServices(bool rethrowExceptions, Action<ICSEService> action)
        {
            foreach (ICSEService service in m_services)
            {
                try
                {
                    action(service);
                }
                catch (Exception ex)
                {
                    ILog logger = LogManager.GetLogger("ZENMEZOServiceHost");
                    if (logger != null)
                    {
                        logger.ErrorFormat("Failure to invoke service, Service={0} Assembly={1} Version={2}: {3}", service.GetType().FullName, service.GetType().Assembly.Location, service.GetType().Assembly.GetName().Version, ex);
                    }
                    if (rethrowExceptions)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// All lifecycle fan-outs except Start(args, true) use this form, so one failing service
        /// never blocks the others.
        /// </summary>
        private void InvokeServices(Action<ICSEService> action)
        {
            InvokeServices(false, action);
        }

        // create the service installer
        private ServiceInstaller CreateServiceInstaller()
        {
            // Start type, description, display name and service name all come from the host
            // properties set before Run.
            ServiceInstaller installer = new ServiceInstaller();

            installer.StartType = ModeToStartType(StartType);
            installer.Description = Description;
            installer.DisplayName = DisplayName;
            installer.ServiceName = ServiceName;

            return installer;
        }

        // create the process installer
        private ServiceProcessInstaller CreateProcessInstaller()
        {
            ServiceProcessInstaller installer = new ServiceProcessInstaller();

            // For the User account, the Username and Password set on the host are passed through
            // to the installer.
            installer.Account = AccountTypeToServiceAccount(Account);
            installer.Username = Username;
            installer.Password = Password;

            return installer;
        }
        /// <summary>
        /// Installs or uninstalls the entry assembly as a service. Install is followed by Commit;
        /// any failure in either path triggers Rollback with the same state dictionary and then
        /// rethrows.
        /// </summary>
        private void DoInstall(bool install)
        {
            ServiceProcessInstaller processInstaller = CreateProcessInstaller();
            ServiceInstaller serviceInstaller = CreateServiceInstaller();

            using (AssemblyInstaller installer = new AssemblyInstaller())
            {
                installer.Assembly = Assembly.GetEntryAssembly();
                // A new installation context is created for this run.
                installer.UseNewContext = true;

                installer.Installers.Add(serviceInstaller);
                installer.Installers.Add(processInstaller);

                System.Collections.IDictionary state = new System.Collections.Hashtable();

                try
                {
                    if (!install)
                    {
                        installer.Uninstall(state);
                    }
                    else
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                }
                catch (Exception)
                {
                    installer.Rollback(state);
                    throw;
                }
            }
        }

        /// <summary>
        /// Maps each PowerBroadcastStatus to the matching PowerChangeEvent; a status not listed
        /// becomes Unknown.
        /// </summary>
        private PowerChangeEvent PowerBroadcastStatusToPowerChangeEvent(PowerBroadcastStatus status)
        {
            switch (status)
            {
                case PowerBroadcastStatus.QuerySuspend:
                    return PowerChangeEvent.QuerySuspend;
                case PowerBroadcastStatus.QuerySuspendFailed:
                    return PowerChangeEvent.QuerySuspendFailed;
                case PowerBroadcastStatus.Suspend:
                    return PowerChangeEvent.Suspend;
                case PowerBroadcastStatus.ResumeCritical:
                    return PowerChangeEvent.ResumeCritical;
                case PowerBroadcastStatus.ResumeAutomatic:
                    return PowerChangeEvent.ResumeAutomatic;
                case PowerBroadcastStatus.ResumeSuspend:
                    return PowerChangeEvent.ResumeSuspend;
                case PowerBroadcastStatus.BatteryLow:
                    return PowerChangeEvent.BatteryLow;
                case PowerBroadcastStatus.PowerStatusChange:
                    return PowerChangeEvent.PowerStatusChange;
                case PowerBroadcastStatus.OemEvent:
                    return PowerChangeEvent.OEMEvent;
                default:
                    return PowerChangeEvent.Unknown;
            }
        }


        /// <summary>
        /// An unlisted value falls back to LocalSystem, the same account the constructor sets.
        /// </summary>
        private ServiceAccount AccountTypeToServiceAccount(AccountType type)
        {
            switch (type)
            {
                case AccountType.LocalService:
                    return ServiceAccount.LocalService;
                case AccountType.NetworkService:
                    return ServiceAccount.NetworkService;
                case AccountType.LocalSystem:
                    return ServiceAccount.LocalSystem;
                case AccountType.User:
                    return ServiceAccount.User;
                default:
                    return ServiceAccount.LocalSystem;
            }
        }

        /// <summary>
        /// Maps the session change reason to SessionChangeEvent; an unlisted reason becomes
        /// Unknown, and the session id is passed separately by SessionChange.
        /// </summary>
        private SessionChangeEvent SessionChangeReasonToSessionChangeEvent(SessionChangeDescription description)
        {
            switch (description.Reason)
            {
                case SessionChangeReason.ConsoleConnect:
                    return SessionChangeEvent.ConsoleConnect;
                case SessionChangeReason.ConsoleDisconnect:
                    return SessionChangeEvent.ConsoleDisconnect;
                case SessionChangeReason.RemoteConnect:
                    return SessionChangeEvent.RemoteConnect;
                case SessionChangeReason.RemoteDisconnect:
                    return SessionChangeEvent.RemoteDisconnect;
                case SessionChangeReason.SessionLogon:
                    return SessionChangeEvent.SessionLogon;
                case SessionChangeReason.SessionLogoff:
                    return SessionChangeEvent.SessionLogoff;
                case SessionChangeReason.SessionLock:
                    return SessionChangeEvent.SessionLock;
                case SessionChangeReason.SessionUnlock:
                    return SessionChangeEvent.SessionUnlock;
                case SessionChangeReason.SessionRemoteControl:
                    return SessionChangeEvent.SessionRemoteControl;
                default:
                    return SessionChangeEvent.Unknown;
            }
        }
        /// <summary>
        /// An unlisted value falls back to Manual, the same start type the constructor sets.
        /// </summary>
        private ServiceStartMode ModeToStartType(Mode mode)
        {
            switch (mode)
            {
                case Mode.Automatic:
                    return ServiceStartMode.Automatic;
                case Mode.Manual:
                    return ServiceStartMode.Manual;
                case Mode.Disabled:
                    return ServiceStartMode.Disabled;
                default:
                    return ServiceStartMode.Manual;
            }
        }
        #endregion
    }
}
