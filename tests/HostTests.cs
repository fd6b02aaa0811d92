/*
 * Runs the ZENMEZO service host and the background job manager end to end. HostTests drives the
 * host in two ways: with plug-ins loaded from the example build folder, or with in-memory
 * RecordingService instances. It reads the results from a log4net MemoryAppender that the static
 * constructor configures once. It also starts the built ObsaVel.exe under mono through bash,
 * finding both build folders four levels above the test output and using the same Release or Debug
 * configuration. BackgroundJobManagerTests makes a uniquely named Quartz scheduler for each test
 * and shuts it down in Dispose. Parallel tests are turned off for the assembly, because tests
 * share the static log, a static job counter, the default Quartz scheduler and child processes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using log4net.Appender;
using log4net.Config;
using Quartz;
using Quartz.Impl;
using TaldaNo.Connector.Core.Interfaces;
using TaldaNo.Connector.Rpc;
using Xunit;
using ZENMEZO.Core.Helpers.Quartz;
using ZENMEZO.ServiceModel.Hosting;
using ZENMEZO.ServiceModel.Service;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Stands in for a plug-in. It records each lifecycle call as text and, when Throws is set,
    /// throws after recording, so a failing plug-in still shows that it was called.
    /// </summary>
    internal class RecordingService : ICSEService
    {
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Value returned by PowerEvent, so a test can make this plug-in refuse a power change.
        /// </summary>
        public bool PowerAnswer = true;
        public bool Throws;

        private void Record(string call)
        {
            Calls.Add(call);
            // Recording comes before the throw, so call counts include the calls that failed.
            if (Throws) throw new InvalidOperationException(call);
        }

        public void Start(string[] args) { Record("Start " + string.Join(" ", args)); }
        public void Stop() { Record("Stop"); }
        public void Pause() { Record("Pause"); }
        public void Continue() { Record("Continue"); }
        public void Shutdown() { Record("Shutdown"); }
        public bool PowerEvent(PowerChangeEvent powerEvent) { Record("Power " + powerEvent); return PowerAnswer; }
        public void SessionChange(SessionChangeEvent sessionEvent, int sessionId) { Record("Session " + sessionEvent); }
        public void WebEvent(WebEvent eventType, object sender, EventArgs args) { Record("Web"); }
    }

    public class HostTests
    {
        /// <summary>
        /// Shared by all tests through a static field, so each test that reads it clears it first.
        /// </summary>
        private static readonly MemoryAppender s_log = new MemoryAppender();
        /// <summary>
        /// CodeBase is a file URI; LocalPath turns it into a normal directory path.
        /// </summary>
        private static readonly string s_outputDir = Path.GetDirectoryName(new Uri(typeof(HostTests).Assembly.CodeBase).LocalPath);
        /// <summary>
        /// Any output path containing "Release" selects Release; every other path selects Debug.
        /// </summary>
        private static readonly string s_config = s_outputDir.Contains("Release") ? "Release" : "Debug";
        /// <summary>
        /// For example, if the output is root/tests/bin/Debug/net48, the four ".." steps reach
        /// root, giving root/examples/bin/Debug/net48.
        /// </summary>
        private static readonly string s_exampleDir = Path.GetFullPath(Path.Combine(s_outputDir, "..", "..", "..", "..", "examples", "bin", s_config, "net48"));
        private static readonly string s_exeDir = Path.GetFullPath(Path.Combine(s_outputDir, "..", "..", "..", "..", "ObsaVel", "bin", s_config, "net48"));

        static HostTests()
        {
            // Sends log4net output to the memory appender. Hosts built with AutoConfigureLog4Net =
            // false keep this setup.
            BasicConfigurator.Configure(s_log);
        }

        private static string[] Messages()
        {
            // Each entry becomes "LoggerName: message", which is the form the filters below match.
            return s_log.GetEvents().Select(e => e.LoggerName + ": " + e.RenderedMessage).ToArray();
        }

        [Fact]
        public void LoadsThePluginFromAFolderAndFansOutTheLifecycle()
        {
            s_log.Clear();
            var host = new ZENMEZOServiceHost { AutoConfigureLog4Net = false };
            host.AddPluginDirectory(s_exampleDir);
            host.Start(new[] { "a=1" });
            host.Pause();
            host.Continue();
            Assert.True(host.PowerEvent(PowerBroadcastStatus.BatteryLow));
            host.Stop();

            Assert.Equal(new[] { "ZENMEZO.Examples.ExamplePlugin" }, host.LoadedPlugins);
            // Heartbeat lines are dropped so that only the lifecycle calls remain, in order.
            var plugin = Messages().Where(m => m.StartsWith("ExamplePlugin: ") && !m.EndsWith("Heartbeat")).ToArray();
            // Substring(15) removes the 15 characters of "ExamplePlugin: ", leaving only the call
            // text.
            Assert.Equal(new[] { "Start(a=1)", "Pause()", "Continue()", "PowerEvent(BatteryLow)", "Stop()" }, plugin.Select(m => m.Substring(15)));
            // The core's loggers write through log4net once the host is made.
            Assert.Contains(Messages(), m => m.StartsWith("PluginFactory:") && m.Contains("Plugin instance loaded: ZENMEZO.Examples.ExamplePlugin"));
        }

        [Fact]
        public void AFailingPluginDoesNotKeepTheOthersFromAnEvent()
        {
            var failing = new RecordingService { Throws = true };
            var good = new RecordingService();
            // The failing service comes first in the list, so every event reaches it before the
            // good one.
            var host = new ZENMEZOServiceHost { AutoConfigureLog4Net = false, Services = new List<ICSEService> { failing, good } };

            host.Start(new[] { "x" });
            host.Stop();
            host.Shutdown();
            Assert.Equal(new[] { "Start x", "Stop", "Shutdown" }, good.Calls);
            // The failing plug-in still received all three calls, and its exceptions did not stop
            // the good one.
            Assert.Equal(3, failing.Calls.Count);

            // Asked to throw, Start stops at the first failing plug-in.
            Assert.Throws<InvalidOperationException>(() => host.Start(new[] { "y" }, true));
            // The good plug-in saw no fourth call, because the failing one comes before it in the
            // list.
            Assert.Equal(3, good.Calls.Count);
        }

        [Fact]
        public void PowerEventAnswersFalseWhenAnyPluginRefuses()
        {
            var refusing = new RecordingService { PowerAnswer = false };
            var agreeing = new RecordingService();
            var host = new ZENMEZOServiceHost { Services = new List<ICSEService> { refusing, agreeing } };

            // A single refusal is enough to make the whole answer false.
            Assert.False(host.PowerEvent(PowerBroadcastStatus.QuerySuspend));
            Assert.True(new ZENMEZOServiceHost { Services = new List<ICSEService> { agreeing } }.PowerEvent(PowerBroadcastStatus.OemEvent));
            Assert.Equal(new[] { "Power QuerySuspend" }, refusing.Calls);
            // The refusing plug-in did not stop the agreeing one from being asked.
            Assert.Equal(new[] { "Power QuerySuspend", "Power OEMEvent" }, agreeing.Calls);
        }

        [Fact]
        public void InitSchedulerStartsQuartzWithTheHostAndShutsItDownOnStop()
        {
            var host = new ZENMEZOServiceHost { AutoConfigureLog4Net = false, InitScheduler = true, Services = new List<ICSEService> { new RecordingService() } };
            host.Start(new string[0]);
            // A factory with no settings returns the default scheduler, which the test expects the
            // host to have started.
            IScheduler scheduler = new StdSchedulerFactory().GetScheduler().GetAwaiter().GetResult();
            Assert.True(scheduler.IsStarted);
            host.Stop();
            // Stopping the host is expected to shut the scheduler down as well, not just put it on
            // standby.
            Assert.True(scheduler.IsShutdown);
        }

        [Fact]
        public void ProgramRunsHeadlessOnATerminalAndUnderTheServiceManager()
        {
            string plugin = "pluginDir=" + s_exampleDir;
            // The example serves IPingable at the rpcUri it is started with.
            string rpcUri = "rpcUri=net.tcp://127.0.0.1:" + CoreNetTests.FreePort() + "/rpc";
            // "timeout 10" limits the process to 10 seconds. It runs in a background task so the
            // loop below can ping it while it is up.
            var run = Task.Run(() => Run("timeout 10 mono ObsaVel.exe startMode=NonInteractive " + plugin + " " + rpcUri));
            bool pinged = false;
            // Makes up to 100 tries of 100 ms each, about 10 seconds. It stops early once a ping
            // succeeds or the process has exited.
            for (int i = 0; i < 100 && !pinged && !run.IsCompleted; i++)
            {
                Thread.Sleep(100);
                // Substring(7) removes "rpcUri=". A SocketException only means the endpoint is not
                // listening yet, so the loop tries again.
                try { WcfClient.InsecureTcpRpc<IPingable>(rpcUri.Substring(7), p => pinged = p.Ping()); } catch (System.Net.Sockets.SocketException) { }
            }
            Assert.True(pinged);
            // Reading run.Result waits for the process to end, so the whole output can be checked.
            Assert.Contains("ExamplePlugin - Start(startMode=NonInteractive " + plugin + " " + rpcUri + ")", run.Result);
            Assert.Contains("ExamplePlugin - Heartbeat", run.Result);

            // A real terminal through script(1); Q stops the plug-ins.
            var console = Run("(sleep 6; printf q; sleep 2) | TERM=xterm script -qfc 'mono ObsaVel.exe startMode=Interactive " + plugin + "' /dev/null");
            // (?s) lets "." match newlines, so the pattern can span the whole output and check
            // only the order of the lines.
            Assert.Matches("(?s)Start\\(startMode=Interactive.*Press CTRL\\+C.*Heartbeat.*Stop\\(\\)", console);

            // mono-service stands in for the service control manager: USR1 pauses, USR2 continues, TERM stops.
            string lockFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Plain kill sends TERM. The final wait keeps bash alive until the service has exited
            // and written all of its output.
            var service = Run("mono-service --no-daemon -l:" + lockFile + " ObsaVel.exe " + plugin + " & sleep 6; kill -USR1 $(cat " + lockFile + "); sleep 1; kill -USR2 $(cat " + lockFile + "); sleep 1; kill $(cat " + lockFile + "); wait");
            Assert.Matches("(?s)Start\\(" + plugin + "\\).*Pause\\(\\).*Continue\\(\\).*Stop\\(\\)", service);
        }

        [Fact]
        public void InstallAndUninstallRunToTheirEndAndAPlainStartGoesToTheServiceManager()
        {
            // Mono's installer changes nothing, so install and uninstall end quietly.
            Assert.Equal(string.Empty, Run("mono ObsaVel.exe install && mono ObsaVel.exe uninstall").Trim());
            // A start with no arguments is expected to point the user to mono-service.
            Assert.Contains("mono-service", Run("mono ObsaVel.exe"));
        }

        private static string Run(string command)
        {
            // Wraps the command in a subshell whose stderr is merged into stdout. Embedded double
            // quotes are escaped so they survive inside the bash -c argument.
            var info = new ProcessStartInfo("bash", "-c \"(" + command.Replace("\"", "\\\"") + ") 2>&1\"")
            {
                WorkingDirectory = s_exeDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(info))
            {
                // All output is read before WaitForExit. Otherwise a child that fills the pipe
                // would block while the test waits for it to exit.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }

    /// <summary>
    /// Counts its runs in a static field with Interlocked, because Quartz runs jobs on its own pool
    /// threads.
    /// </summary>
    public class OneShotJob : IJob
    {
        public static int Runs;

        public System.Threading.Tasks.Task Execute(IJobExecutionContext context)
        {
            Interlocked.Increment(ref Runs);
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }

    public class BackgroundJobManagerTests : IDisposable
    {
        private readonly IScheduler m_scheduler;

        public BackgroundJobManagerTests()
        {
            // A unique instance name gives each test its own scheduler instead of the shared
            // default one. Four threads let the ticking, waiting and one-shot jobs run at the same
            // time.
            m_scheduler = new StdSchedulerFactory(new NameValueCollection
            {
                { "quartz.scheduler.instanceName", "test" + Guid.NewGuid().ToString("N") },
                { "quartz.threadPool.threadCount", "4" },
            }).GetScheduler().GetAwaiter().GetResult();
            m_scheduler.Start().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            // Passing false means shutdown does not wait for running jobs to finish.
            m_scheduler.Shutdown(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Polls every 20 ms for up to 10 seconds, then asserts once more, so a timeout fails the
        /// test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        [Fact]
        public void RunsRecurringAndCancellableCallbacksAndJobClasses()
        {
            int recurring = 0;
            var cancelled = new ManualResetEventSlim();
            OneShotJob.Runs = 0;
            var manager = new BackgroundJobManager(m_scheduler, "callbacks");
            manager.AddInfiniteJob("tick", TimeSpan.FromMilliseconds(50), () => Interlocked.Increment(ref recurring));
            // Runs once at once and then waits up to 10 seconds on its cancellation token. The
            // event is set only if the token fires, which the test expects Dispose to cause.
            manager.AddInfiniteJob("wait", TimeSpan.FromHours(1), DateTime.UtcNow, token => { if (token.WaitHandle.WaitOne(10000)) cancelled.Set(); });
            manager.AddJob<OneShotJob>("once");
            WaitFor(() => recurring >= 3 && OneShotJob.Runs == 1);

            manager.StopJob("tick");
            // Jobs without an explicit group are expected to land in the manager's name plus
            // "_group".
            Assert.False(m_scheduler.CheckExists(new JobKey("tick", "callbacks_group")).GetAwaiter().GetResult());
            Thread.Sleep(100);  // a run the scheduler had already begun may still finish
            int afterStop = recurring;
            Thread.Sleep(200);
            Assert.Equal(afterStop, recurring);

            // The job-class form of a recurring job. Runs of at least 3 means at least two more
            // runs after the one-shot job.
            manager.AddInfiniteJob<OneShotJob>("again", TimeSpan.FromMilliseconds(50));
            WaitFor(() => OneShotJob.Runs >= 3);

            manager.Dispose();
            Assert.True(cancelled.Wait(5000));
        }

        [Fact]
        public void DisposeRemovesOnlyItsOwnJobsAndADuplicateNameRecordsNothing()
        {
            var mine = new BackgroundJobManager(m_scheduler, "mine");
            var other = new BackgroundJobManager(m_scheduler, "other");
            // An explicit group overrides the default one, so both managers share the "shared"
            // group.
            mine.AddInfiniteJob("job", TimeSpan.FromHours(1), () => { }, "shared");
            other.AddInfiniteJob("kept", TimeSpan.FromHours(1), () => { }, "shared");

            // The duplicate key is refused. Because the manager does not record it, other.Dispose
            // below leaves mine's job in place.
            Assert.Throws<ObjectAlreadyExistsException>(() => other.AddInfiniteJob("job", TimeSpan.FromHours(1), () => { }, "shared"));
            other.Dispose();
            Assert.True(m_scheduler.CheckExists(new JobKey("job", "shared")).GetAwaiter().GetResult());
            Assert.False(m_scheduler.CheckExists(new JobKey("kept", "shared")).GetAwaiter().GetResult());

            mine.Dispose();
            Assert.False(m_scheduler.CheckExists(new JobKey("job", "shared")).GetAwaiter().GetResult());
        }
    }
}
