/*
 * Starts a password-sync service host: it sets up log4net logging, logs any unhandled exception,
 * sets the host's service identity and default log config, adds two plugin folders and passes the
 * command-line arguments to Run.
 */
using System;
using System.IO;
using System.Reflection;

using ZENMEZO.Core.Helpers.Log4net;
using ZENMEZO.ServiceModel.Hosting;

namespace ObsaVel {
  internal class Program {
    private static log4net.ILog s_logger;

    /// <summary>
    /// Any exception thrown while logging is swallowed, so the handler cannot raise a second one.
    /// </summary>
    private static void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
      try {
        s_logger.ErrorFormat("UnhandledException: {0}", e.ExceptionObject);
      } catch {
      }
    }

    private static void Main(string[] args) {
      Log4NetLogger.RegisterAsCoreLogger();
      // The logger is assigned before the handler is subscribed, so the handler never sees it
      // null.
      s_logger = log4net.LogManager.GetLogger("CSEADPwSyncService");

      //  Catch unhandled exceptions
      AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;

      var host = new ZENMEZOServiceHost() {
        ServiceName          = "CSEADPwSyncHost",
        DisplayName          = "ZENMEZO Active Directory PW Sync Host",
        Description          = "Synchronises Active Directory Passwords to ZENMEZO Cloud Service.",
        StartType            = ZENMEZOServiceHost.Mode.Automatic,
        Account              = ZENMEZOServiceHost.AccountType.LocalService,
        DefaultLog4netConfig = "ADPWlog4net.config"
      };
      // Plugins are searched beside the executable and under the working directory, because these
      // two folders can differ.
      host.AddPluginDirectory(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ServicePlugins"));
      host.AddPluginDirectory(Path.Combine(Directory.GetCurrentDirectory(), "ServicePlugins"));
      host.Run(args);
    }
  }
}
