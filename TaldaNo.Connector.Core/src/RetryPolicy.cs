/*
 * Runs an action or function again and again until it succeeds or a retry rule says stop. Each
 * public constructor of the generic class stores one ShouldRetry delegate that joins the
 * error-detection strategy T with a count limit and a delay rule: a fixed interval, exponential
 * backoff with random jitter, or a linear increase. The three ExecuteAction loops call that
 * delegate after each failure, raise RetryOccurred, then sleep, except before the first retry when
 * FastFirstRetry is set. The abstract base holds the defaults, the event and two shared instances,
 * NoRetry and RetryAll.
 */
using System;
using System.Threading;
using TaldaNo.Connector.Core;
using TaldaNo.Connector.Core.Exceptions;
using TaldaNo.Connector.Core.Interfaces;

namespace TaldaNo.Connector.Core
{
    //! A strongly typed wrapper of RetryPolicy class
    public class RetryPolicy<T> : RetryPolicy where T : ITransientErrorDetectionStrategy, new()
    {
        /// <summary>
        /// Created once per policy in the private constructor, which every public constructor
        /// chains to before building shouldRetry.
        /// </summary>
        private readonly T errorDetectionStrategy;
        private readonly ShouldRetry shouldRetry;

        #region private constructor
        private RetryPolicy()
        {
            errorDetectionStrategy = new T();
            FastFirstRetry = true;
        } 
        #endregion

        public RetryPolicy(int retryCount) : this(retryCount, DefaultRetryInterval) { }
        public RetryPolicy(int retryCount, TimeSpan intervalBetweenRetries) : this()
        {
            // A zero count never retries and does not consult the strategy, so even an exception
            // the strategy marks transient is rethrown at once.
            if (retryCount == 0)
            {
                this.shouldRetry = (int currentRetryCount, Exception lastException, out TimeSpan retryInterval)
                    => { retryInterval = TimeSpan.Zero; return false; };
            }
            else
            {
                this.shouldRetry = (int currentRetryCount, Exception lastException, out TimeSpan retryInterval) =>
                {
                    if (!this.errorDetectionStrategy.IsTransient(lastException))
                    {
                        retryInterval = TimeSpan.Zero;
                        return false;
                    }
                    retryInterval = intervalBetweenRetries;
                    // currentRetryCount is the number of retries already made, starting at 0. With
                    // retryCount 3, failures 1 to 3 pass the check (0, 1 and 2 are all below 3)
                    // and the fourth failure is rethrown: four attempts in all. A negative count
                    // never retries.
                    return currentRetryCount < retryCount;
                };
            }
        }
        public RetryPolicy(int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
            : this()
        {
            this.shouldRetry = (int currentRetryCount, Exception lastException, out TimeSpan retryInterval) =>
            {
                // Here retryCount is the limit captured from the constructor, compared with the
                // retries already made; so 5 allows five retries.
                if (!this.errorDetectionStrategy.IsTransient(lastException) || currentRetryCount >= retryCount)
                {
                    retryInterval = TimeSpan.Zero;
                    return false;
                }
                // The increment is (2^n − 1) times a random number from 80% up to, but not
                // including, 120% of deltaBackoff, drawn from the per-thread generator in
                // Core.Random. At n = 0 it is 0, so the first delay equals minBackoff.
                var backoffIncrement = (int)((Math.Pow(2.0, (double)currentRetryCount) - 1.0) * (double)Random.Instance.Next((int)(deltaBackoff.TotalMilliseconds * 0.8), (int)(deltaBackoff.TotalMilliseconds * 1.2)));
                // Example with min 1 s, delta 10 s and max 30 s: n = 1 gives 1000 + (8000..11999)
                // ms, and n = 2 gives 3 × (8000..11999) + 1000, which is capped at 30000 ms. The
                // int cast drops fractional milliseconds.
                retryInterval = TimeSpan.FromMilliseconds((double)(int)Math.Min(minBackoff.TotalMilliseconds + (double)backoffIncrement, maxBackoff.TotalMilliseconds));
                return true;
            };
        }
        public RetryPolicy(int retryCount, TimeSpan initialInterval, TimeSpan increment)
            : this()
        {
            this.shouldRetry = (int currentRetryCount, Exception lastException, out TimeSpan retryInterval) =>
            {
                if (!this.errorDetectionStrategy.IsTransient(lastException) || currentRetryCount >= retryCount)
                {
                    retryInterval = TimeSpan.Zero;
                    return false;
                }
                // Linear growth, with no cap. Example with initial 1 s and increment 2 s: retries
                // 0, 1 and 2 wait 1 s, 3 s and 5 s.
                retryInterval = TimeSpan.FromMilliseconds(initialInterval.TotalMilliseconds + increment.TotalMilliseconds * (double)currentRetryCount);
                return true;
            };
        }

        /// <summary>
        /// Returns whether to try again and, through delay, how long to wait. It is called with the
        /// number of retries made so far.
        /// </summary>
        protected delegate bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan delay);

        public override void ExecuteAction(Action action)
        {
            int retryCount = 0;
            TimeSpan delay = TimeSpan.Zero;
            Exception lastException = null;
            while (true)
            {
                lastException = null;
                try
                {
                    action();
                    return;
                }
                catch (RetryLimitExceededException retryLimitEx)
                {
                    // This exception stops retrying at once and never reaches shouldRetry. Its
                    // inner exception is thrown in its place, and without one the call simply
                    // returns.
                    if (retryLimitEx.InnerException != null)
                    {
                        throw retryLimitEx.InnerException;
                    }
                    return;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    // The post-increment passes the count from before this failure to shouldRetry,
                    // while the event below receives the new count, which is 1 for the first
                    // retry.
                    if (!this.shouldRetry(retryCount++, lastException, out delay))
                    {
                        // A bare throw rethrows the caught exception with its original stack
                        // trace.
                        throw;
                    }
                }
                OnRetryOccurred(retryCount, lastException, delay);
                // retryCount is already incremented here, so with FastFirstRetry it is 1 on the
                // first retry and that retry runs without sleeping; every later retry sleeps the
                // computed delay.
                if (!this.FastFirstRetry || retryCount > 1)
                {
                    Thread.Sleep(delay);
                }
            }
        }

        /// <summary>
        /// Same loop as the Action overload, with arg passed unchanged to every attempt.
        /// </summary>
        public override void ExecuteAction<V>(Action<V> action, V arg)
        {
            int retryCount = 0;
            TimeSpan delay = TimeSpan.Zero;
            Exception lastException = null;
            while (true)
            {
                lastException = null;
                try
                {
                    action(arg);
                    return;
                }
                catch (RetryLimitExceededException retryLimitEx)
                {
                    if (retryLimitEx.InnerException != null)
                    {
                        throw retryLimitEx.InnerException;
                    }
                    return;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    if (!this.shouldRetry(retryCount++, lastException, out delay))
                    {
                        throw;
                    }
                }
                OnRetryOccurred(retryCount, lastException, delay);
                if (!this.FastFirstRetry || retryCount > 1)
                {
                    Thread.Sleep(delay);
                }
            }
        }

        /// <summary>
        /// Same loop, returning the first successful result.
        /// </summary>
        public override R ExecuteAction<R>(Func<R> func)
        {
            int retryCount = 0;
            TimeSpan delay = TimeSpan.Zero;
            Exception lastException = null;
            while (true)
            {
                lastException = null;
                try
                {
                    return func();
                }
                catch (RetryLimitExceededException retryLimitEx)
                {
                    if (retryLimitEx.InnerException != null)
                    {
                        throw retryLimitEx.InnerException;
                    }
                    // A RetryLimitExceededException with no inner exception yields default(R),
                    // which is null or zero.
                    return default(R);
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    if (!this.shouldRetry(retryCount++, lastException, out delay))
                    {
                        throw;
                    }
                }
                OnRetryOccurred(retryCount, lastException, delay);
                if (!this.FastFirstRetry || retryCount > 1)
                {
                    Thread.Sleep(delay);
                }
            }
        }
    }

    //! An abstract retry strategy handling with different kind of exception, i.e., SqlException
    public abstract class RetryPolicy
    {
        public bool FastFirstRetry { get; set; }

        /// <summary>
        /// Static field initializers run before this body, so DefaultClientRetryCount and
        /// DefaultRetryInterval are already set when the shared policies are built: RetryAll
        /// retries any exception up to 5 times, 1 s apart.
        /// </summary>
        static RetryPolicy()
        {
            NoRetry = new RetryPolicy<RetryPolicy.TransientErrorIgnoreStrategy>(0);
            RetryAll = new RetryPolicy<RetryPolicy.TransientErrorAllStrategy>(RetryPolicy.DefaultClientRetryCount);
        }
        protected RetryPolicy() { }

        #region defaults
        public static readonly int DefaultClientRetryCount = 5;

        public static readonly TimeSpan DefaultClientBackoff = TimeSpan.FromSeconds(10.0);

        public static readonly TimeSpan DefaultMaxBackoff = TimeSpan.FromSeconds(30.0);

        public static readonly TimeSpan DefaultMinBackoff = TimeSpan.FromSeconds(1.0);

        public static readonly TimeSpan DefaultRetryInterval = TimeSpan.FromSeconds(1.0);

        /// <summary>
        /// NoRetry and RetryAll are single shared instances, so a handler added to their
        /// RetryOccurred event fires for every caller that uses them.
        /// </summary>
        public static readonly RetryPolicy NoRetry;

        public static readonly RetryPolicy RetryAll;

        public abstract void ExecuteAction(Action action);

        public abstract void ExecuteAction<T>(Action<T> action, T arg);

        public abstract T ExecuteAction<T>(Func<T> func);
        #endregion

        #region RetryCallbackDelegate
        /// <summary>
        /// Raised after shouldRetry has approved a retry and before the sleep, so a handler sees
        /// the delay that is about to be applied.
        /// </summary>
        protected virtual void OnRetryOccurred(int retryCount, Exception lastError, TimeSpan delay)
        {
            if (RetryOccurred != null)
            {
                RetryOccurred(retryCount, lastError, delay);
            }
        }
        #endregion

        #region RetryOccurred
        //! Call this if error should retry
        public event RetryCallbackDelegate RetryOccurred;
        #endregion

        #region Default Retry All
        //! Help function to retry all action with default TransientErrorAllStrategy class
        /*!
        \param action the action to retry
        \param onRetry the retry callback invoked when retry start
        \param retryCount the default retry count
        */
        public static void ExecuteWithRetryAll(Action action, RetryCallbackDelegate onRetry, int retryCount = 5)
        {
            // A new policy per call keeps onRetry off the shared RetryAll instance. Every
            // exception is retried, up to retryCount retries, with the first one immediate and
            // then 1 s between tries.
            RetryPolicy policy = new RetryPolicy<TransientErrorAllStrategy>(retryCount);
            if (onRetry != null)
            {
                policy.RetryOccurred += onRetry;
            }
            policy.ExecuteAction(action);
        }
        #endregion

        #region Error With Retry All
        /// <summary>
        /// Treats every exception as transient, so only the count limit stops retries.
        /// </summary>
        private sealed class TransientErrorAllStrategy : ITransientErrorDetectionStrategy
        {
            public bool IsTransient(Exception ex) { return true; }
        } 
        #endregion

        #region Error With No Retry
        /// <summary>
        /// Treats no exception as transient; with a nonzero count it still never retries.
        /// </summary>
        private sealed class TransientErrorIgnoreStrategy : ITransientErrorDetectionStrategy
        {
            public bool IsTransient(Exception ex)
            {
                return false;
            }
        }
        #endregion

    }
}
