/*
 * Tests the connector core's helpers: the retry policy, the keyed object cache and its background
 * sweep, safe formatting, per-thread context and random instances, registry reading, resource
 * lookup and logging. Cache tests pass a short interval as the first constructor argument and then
 * poll with WaitFor until the sweep has acted, instead of sleeping a fixed time. The logging tests
 * change the global Log and CoreLogger state. They attach their listeners only for the call under
 * test and detach them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using TaldaNo.Connector.Core;
using TaldaNo.Connector.Core.Interfaces;
using Xunit;

namespace Security.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Handed to RetryPolicy as a type argument; only TimeoutException counts as transient, so
        /// a test can throw one exception that is retried and another that is not.
        /// </summary>
        public class TimeoutsAreTransient : ITransientErrorDetectionStrategy
        {
            public bool IsTransient(Exception ex) => ex is TimeoutException;
        }

        [Fact]
        public void RetryPolicyRetriesTransientFailuresUpToItsCount()
        {
            // A count of 2 with a 1 ms delay means an action runs at most three times: one first
            // try plus two retries.
            var policy = new RetryPolicy<TimeoutsAreTransient>(2, TimeSpan.FromMilliseconds(1));
            var retries = new List<int>();
            // The handler keeps only the retry number, so two retries leave the list as 1 then 2.
            policy.RetryOccurred += (count, ex, delay) => retries.Add(count);
            int calls = 0;
            // Calls 1 and 2 throw TimeoutException and are retried; on call 3, ++calls < 3 is
            // false, so the lambda returns calls, which is 3.
            Assert.Equal(3, policy.ExecuteAction(() => ++calls < 3 ? throw new TimeoutException() : calls));
            Assert.Equal(new[] { 1, 2 }, retries);

            calls = 0;
            // Every attempt times out, so after the first try and two retries the last
            // TimeoutException reaches the caller.
            Assert.Throws<TimeoutException>(() => policy.ExecuteAction(() => { calls++; throw new TimeoutException(); }));
            Assert.Equal(3, calls);

            calls = 0;
            // A non-transient exception is not retried and surfaces after the single call.
            Assert.Throws<InvalidOperationException>(() => policy.ExecuteAction(() => { calls++; throw new InvalidOperationException(); }));
            Assert.Equal(1, calls);

            calls = 0;
            // RetryLimitExceededException stops retrying at once, and the caller sees its inner
            // ArgumentException rather than the wrapper.
            Assert.Throws<ArgumentException>(() => policy.ExecuteAction(() => { calls++; throw new RetryLimitExceededException("stop", new ArgumentException()); }));
            Assert.Equal(1, calls);
        }

        /// <summary>
        /// Records whether the cache invalidated it; Timestamp defaults to creation time, and
        /// TimeToLive is left zero for entries the sweep must keep.
        /// </summary>
        public class Entry : IKeyedObjectCacheEntry
        {
            public DateTime Timestamp { get; set; } = DateTime.Now;
            public TimeSpan TimeToLive { get; set; }
            public bool Invalidated;
            public void Invalidate() => Invalidated = true;
        }

        /// <summary>
        /// Polls every 20 ms for up to about 3 seconds so background sweeps get time to run without
        /// hanging the test.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 3000)
                Thread.Sleep(20);
            // Checked once more so a condition that turned true during the final sleep still
            // passes.
            return condition();
        }

        [Fact]
        public void CacheSweepRemovesExpiredEntries()
        {
            // With a 30 ms interval and a 300 ms lifetime, the entry is still readable right after
            // Add and should be gone well within the 3 second wait.
            var cache = new KeyedObjectCache<string, Entry>(TimeSpan.FromMilliseconds(30));
            var entry = new Entry { TimeToLive = TimeSpan.FromMilliseconds(300) };
            cache.Add("a", entry);
            // Zero TimeToLive; the final assertion expects the sweep to leave this entry in place.
            cache.Add("forever", new Entry());
            Assert.Same(entry, cache["a"]);
            Assert.True(WaitFor(() => !cache.Contains("a")));
            // Removal by the sweep also calls Invalidate on the entry.
            Assert.True(entry.Invalidated);
            Assert.True(cache.Contains("forever"));
        }

        [Fact]
        public void CachesOfOneTypeKeepTheirOwnEntriesAndSweeps()
        {
            // Two caches with the same type arguments and the same key: the 30 ms one drops its
            // entry while the one-hour one keeps its own, so entries and sweeps are not shared
            // between instances.
            var first = new KeyedObjectCache<Guid, Entry>(TimeSpan.FromMilliseconds(30));
            first.Add(Guid.Empty, new Entry { TimeToLive = TimeSpan.FromMilliseconds(300) });
            var second = new KeyedObjectCache<Guid, Entry>(TimeSpan.FromHours(1));
            second.Add(Guid.Empty, new Entry());
            Assert.True(WaitFor(() => !first.Contains(Guid.Empty)));
            Assert.True(second.Contains(Guid.Empty));
        }

        [Fact]
        public void CacheSweepExpiresEntriesWhenReadsRefreshThem()
        {
            // Size limit int.MaxValue and the read-refresh flag on; no read happens before the
            // wait, so the 300 ms entry must still expire.
            var cache = new KeyedObjectCache<int, Entry>(TimeSpan.FromMilliseconds(30), int.MaxValue, true);
            cache.Add(1, new Entry { TimeToLive = TimeSpan.FromMilliseconds(300) });
            Assert.True(WaitFor(() => !cache.Contains(1)));
        }

        [Fact]
        public void CacheSweepKeepsTheSizeLimit()
        {
            // Size limit 2 with four non-expiring entries stamped now plus 0 to 3 minutes; the
            // sweep trims to two and keeps keys 2 and 3, the newest timestamps.
            var cache = new KeyedObjectCache<long, Entry>(TimeSpan.FromMilliseconds(30), 2);
            for (int i = 0; i < 4; i++)
                cache.Add(i, new Entry { Timestamp = DateTime.Now.AddMinutes(i) });
            Assert.True(WaitFor(() => cache.Count == 2));
            Assert.True(cache.Contains(2) && cache.Contains(3));
        }

        /// <summary>
        /// Extra arguments are appended after "Extra information:", escaped braces stay literal,
        /// and a missing argument, a malformed format or a null argument each yield a "Formatting
        /// exception" text naming the format and arguments instead of throwing.
        /// </summary>
        [Theory]
        [InlineData("{0}-{1}", new object[] { "a", "b" }, "a-b")]
        [InlineData("{0}", new object[] { "a", "b", 3 }, "a, Extra information: b, 3")]
        [InlineData("{{0}} {0}", new object[] { "a" }, "{0} a")]
        [InlineData("{0} {1}", new object[] { "a" }, "Formatting exception.  Format: '{0} {1}', Args: 'a'")]
        [InlineData("{1}", new object[] { null }, "Formatting exception.  Format: '{1}', Args: <ToString() Exception: System.NullReferenceException")]
        [InlineData("{0", new object[] { "a" }, "Formatting exception.  Format: '{0', Args: 'a'")]
        public void SafeFormatNeverThrows(string format, object[] args, string expected)
        {
            // StartsWith, because the failure text can continue past the expected prefix.
            Assert.StartsWith(expected, SafeFormat.Format(format, args));
        }

        [Fact]
        public void ThreadContextAndRandomArePerThread()
        {
            // The other thread's lookup falls back to its factory and gets 2, while this thread
            // later reads its stored 1 instead of the factory's 3.
            ThreadContext.Set("core.test", 1);
            // Random.Instance gives the same object on repeat calls on one thread and a different
            // object on another thread.
            System.Random random = TaldaNo.Connector.Core.Random.Instance;
            Assert.Same(random, TaldaNo.Connector.Core.Random.Instance);
            int other = 0;
            System.Random otherRandom = null;
            var thread = new Thread(() =>
            {
                other = ThreadContext.Value("core.test", () => 2);
                otherRandom = TaldaNo.Connector.Core.Random.Instance;
            });
            thread.Start();
            thread.Join();
            Assert.Equal((1, 2), (ThreadContext.Value("core.test", () => 3), other));
            Assert.NotSame(random, otherRandom);
        }

        [Fact]
        public void RegistryReaderReadsTheProductKeyOrGivesTheDefault()
        {
            // A unique subkey per run keeps repeated or parallel runs apart; the finally block
            // removes the whole subtree.
            string name = "CoreTests" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TaldaNo\" + name))
                key.SetValue("Level", 7);
            try
            {
                // A DWORD 7 reads back as the int 7 and as true for bool; as a string it is
                // refused, so the default comes back, as it does for a missing value or a missing
                // subkey.
                Assert.Equal(7, RegistryReader.GetUserInt(name, "Level", true, -1));
                Assert.True(RegistryReader.GetUserBool(name, "Level", false, false));
                Assert.Equal("none", RegistryReader.GetUserString(name, "Level", false, "none"));   // wrong type
                Assert.Equal(-1, RegistryReader.GetUserInt(name, "Missing", false, -1));
                Assert.Equal(-1, RegistryReader.GetUserInt(name + "x", "Level", false, -1));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\TaldaNo\" + name);
            }
        }

        [Fact]
        public void ResourcesResolveAtRunTime()
        {
            // The generated Resources class is reached by reflection because its properties are
            // static and non-public.
            Type resources = typeof(Log).Assembly.GetType("TaldaNo.Connector.Core.Properties.Resources");
            PropertyInfo world = resources.GetProperty("SidNameWorld", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal("SID_NAME_WORLD", world.GetValue(null));
        }
    }

    // Log and CoreLogger keep global state: other tests that change them should join this collection.
    [Collection("Log")]
    public class CoreLogTests
    {
        /// <summary>
        /// Runs log at Verbose with a raw listener attached, keeping only texts containing
        /// "core-log" so output from other code is ignored; each text is prefixed with the
        /// declaring type of the method that logged.
        /// </summary>
        private static List<(TracingEventType Type, string Text)> Capture(Action log)
        {
            var seen = new List<(TracingEventType, string)>();
            RawTrace listener = (type, global, op, method, format, args) =>
            {
                // Locked because the listener can be called from more than one thread.
                string text = method.DeclaringType.Name + ":" + SafeFormat.Format(format, args);
                if (text.Contains("core-log"))
                    lock (seen) seen.Add((type, text));
            };
            // Left at Verbose after Capture returns; nothing restores the previous level.
            Log.LoggingLevel = LoggingLevel.Verbose;
            Log.RawTraceListeners += listener;
            try { log(); }
            finally { Log.RawTraceListeners -= listener; }
            return seen;
        }

        [Fact]
        public void FiltersAndLevelsDecideWhatRawListenersSee()
        {
            // tests/App.config sets the filter "Security.Tests.Filtered:Error".
            var seen = Capture(WriteLevels);
            // The warning from this class passes and the Trace call does not; from Filtered.Caller
            // only the error passes, because its namespace is filtered to Error.
            Assert.Equal(new[]
            {
                (TracingEventType.Warning, "CoreLogTests:core-log warning"),
                (TracingEventType.Error, "Caller:core-log filtered error"),
            }, seen);
            // Arrays print with their length and items, with null shown as empty.
            Assert.Equal("(Length=2, Items=(a, ))", Log.ArrayToString(new object[] { "a", null }));
        }

        [Fact]
        public void TraceListenersGetPrefixedLinesAndDefaultLoggerWritesThroughLog()
        {
            var listener = new StringListener();
            Log.Listeners.Add(listener);
            CoreLogger.Factory = null;  // the default logger, whatever a host test registered
            List<(TracingEventType, string)> seen;
            try
            {
                seen = Capture(WriteLines);
            }
            finally
            {
                Log.Listeners.Remove(listener);
            }
            // The default logger forwards ErrorFormat to Log as an Error; the logging method's
            // type is LogLogger, and the text carries the logger name "Core: " as a prefix.
            Assert.Contains((TracingEventType.Error, "LogLogger:Core: core-log 42"), seen);
            // The two-line message becomes two listener lines: the first has a bracketed prefix,
            // two bracketed numbers, the level and the calling method; the second ends with ": b".
            string[] lines = listener.Lines.Where(l => l.Contains("CoreLogTests.")).ToArray();
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\[.+\] .+\[\d+,\d+\] Information: CoreLogTests\..+: core-log a$", lines[0]);
            Assert.EndsWith(": b", lines[1]);
        }

        private static void WriteLevels()
        {
            Log.Warning("core-log {0}", "warning");
            Log.Trace("core-log trace");   // above the global level
            Filtered.Caller.Write();
        }

        private static void WriteLines()
        {
            // The embedded line break is what makes the trace listener receive two lines.
            Log.Information("core-log a\r\nb");
            CoreLogger.GetLogger("Core").ErrorFormat("core-log {0}", 42);
        }

        private class StringListener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            /// <summary>
            /// Only WriteLine output is collected; Write calls are dropped.
            /// </summary>
            public override void Write(string message) { }
            public override void WriteLine(string message) { lock (Lines) Lines.Add(message); }
        }
    }
}

namespace Security.Tests.Filtered
{
    /// <summary>
    /// Kept in its own namespace so the configured namespace filter applies to it and not to
    /// CoreLogTests.
    /// </summary>
    internal static class Caller
    {
        public static void Write()
        {
            Log.Warning("core-log filtered warning");
            Log.Error("core-log filtered error");
        }
    }
}
