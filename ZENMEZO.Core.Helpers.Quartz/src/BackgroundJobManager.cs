/*
 * Wraps a Quartz IScheduler so callers can add one-off and endlessly repeating jobs under a
 * default group built from the constructor's name, and remove them together on dispose.
 * Delegate-based repeating jobs are scheduled as NoOpJob entries whose job data carries the
 * callback and this manager's cancellation token, and NoOpJob reads both back on each fire. The
 * key of each job scheduled here is recorded so that Dispose can cancel the token and delete those
 * jobs while the scheduler is still running. Add and stop calls do nothing once the scheduler is
 * shut down.
 */
using TaldaNo.Connector.Core;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZENMEZO.Core.Helpers.Quartz
{
    public class BackgroundJobManager : IDisposable
    {
        public delegate void TimedJobDelegate();

        public delegate void TimedCancellableJobDelegate(CancellationToken cancelToken);

        private IScheduler m_scheduler;
        private readonly bool m_ignoreMisFiresForRecurringJobs;
        private readonly string m_groupName;
        /// <summary>
        /// Its token is put into every delegate job's data, so cancellable callbacks see the cancel
        /// that Dispose issues.
        /// </summary>
        private readonly CancellationTokenSource m_cancellation;
        /// <summary>
        /// These keys are shared with NoOpJob, which reads the callback and token back out of the
        /// job data under the same names.
        /// </summary>
        internal const string TimedJobCallbackPropName = "TimedJobCallback";
        internal const string TimedJobCancellationTokenPropName = "TimedJobCancellationToken";
        private bool m_disposed;

        public BackgroundJobManager(IScheduler scheduler, string name) : this(scheduler, name, false, null) { }

        public BackgroundJobManager(IScheduler scheduler, string name, bool ignoreMisFiresForRecurringJobs) : this(scheduler, name, ignoreMisFiresForRecurringJobs, null) { }

        /// <summary>
        /// Keys of jobs scheduled through this instance, in the order they were added. StopJob does
        /// not remove entries, so Dispose still asks Quartz to delete stopped jobs.
        /// </summary>
        IList<JobKey> m_jobKeyList = new List<JobKey>();
        public BackgroundJobManager(IScheduler scheduler, string name, bool ignoreMisFiresForRecurringJobs, CancellationTokenSource cancellationTokenSource)
        {
            m_scheduler = scheduler;
            m_ignoreMisFiresForRecurringJobs = ignoreMisFiresForRecurringJobs;
            // For example, name "Sync" gives "Sync_group", which is used whenever a caller passes
            // no jobGroup.
            m_groupName = $"{name}_group";
            // The listener is looked up by its fixed name, so several managers sharing one
            // scheduler register it only once.
            if (m_scheduler.ListenerManager.GetJobListener(DefaultJobListner.ListnerName) == null)
            {
                m_scheduler.ListenerManager.AddJobListener(new DefaultJobListner());
            }
            // Either source, supplied or created here, is cancelled by Dispose.
            m_cancellation = cancellationTokenSource ?? new CancellationTokenSource();
        }

        public void AddInfiniteJob(string jobName, TimeSpan repeatInterval, TimedJobDelegate callback, string jobGroup = null)
        {
            AddInfiniteJob(jobName, repeatInterval, DateTime.UtcNow, callback, jobGroup);
        }

        /// <summary>
        /// Quartz instantiates T on each fire. A null startAt means now, and any other value is
        /// converted to UTC. The trigger and job share one name and group, so reusing a name in the
        /// same group makes Quartz reject the schedule call.
        /// </summary>
        public void AddInfiniteJob<T>(string jobName, TimeSpan repeatInterval, JobDataMap jobData = null, string jobGroup = null, DateTime? startAt = null)
        {
            if (!m_scheduler.IsShutdown)
            {
                var trigger = TriggerBuilder.Create()
                                     .WithIdentity(jobName, jobGroup ?? m_groupName)
                                     .StartAt((startAt?.ToUniversalTime() ?? DateTime.UtcNow))
                                     .WithSimpleSchedule(x =>
                                     {
                                         var schedule = x.WithInterval(repeatInterval).RepeatForever();
                                         // With the flag set, a fire missed while the scheduler
                                         // was busy or down is not run late; the trigger waits for
                                         // its next scheduled time.
                                         if (m_ignoreMisFiresForRecurringJobs)
                                         {
                                             schedule.WithMisfireHandlingInstructionNextWithRemainingCount();
                                         }
                                     })
                                     .Build();

                var jobBuilder = JobBuilder.Create()
                                    .WithIdentity(jobName, jobGroup ?? m_groupName)
                                    .OfType<T>();
                if (jobData != null)
                {
                    jobBuilder = jobBuilder.UsingJobData(jobData);
                }
                var job = jobBuilder.Build();

                // This blocks on the asynchronous call, so the key is recorded only if scheduling
                // succeeds, and any exception reaches the caller.
                m_scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
                m_jobKeyList.Add(job.Key);
            }
        }

        public void AddInfiniteJob(string jobName, TimeSpan repeatInterval, DateTime startAt, TimedJobDelegate callback, string jobGroup = null)
        {
            InternalAddInfiniteJob(jobName, repeatInterval, startAt, callback, jobGroup);
        }

        public void AddInfiniteJob(string jobName, TimeSpan repeatInterval, DateTime startAt, TimedCancellableJobDelegate callback, string jobGroup = null)
        {
            InternalAddInfiniteJob(jobName, repeatInterval, startAt, callback, jobGroup);
        }

        public void AddJob<T>(string jobName, JobDataMap jobData = null, string jobGroup = null, DateTime? startAt = null)
        {
            if (!m_scheduler.IsShutdown)
            {
                // The trigger has no schedule, so it fires once at the start time.
                var trigger = TriggerBuilder.Create()
                                    .WithIdentity(jobName, jobGroup ?? m_groupName)
                                    .StartAt(startAt?.ToUniversalTime() ?? DateTime.UtcNow)
                                    .Build();

                var jobBuilder = JobBuilder.Create()
                                    .WithIdentity(jobName, jobGroup ?? m_groupName)
                                    .OfType<T>();
                if (jobData != null)
                {
                    jobBuilder = jobBuilder.UsingJobData(jobData);
                }
                var job = jobBuilder.Build();

                m_scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
                m_jobKeyList.Add(job.Key);
            }
        }

        /// <summary>
        /// Only on the first call with disposing true and a running scheduler: it cancels the
        /// shared token first so running cancellable callbacks can observe it, then deletes every
        /// recorded job together with its triggers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing && !m_scheduler.IsShutdown)
                {
                    if (!m_cancellation.IsCancellationRequested)
                    {
                        m_cancellation.Cancel();
                    }

                    m_scheduler.DeleteJobs(new List<JobKey>(m_jobKeyList)).GetAwaiter().GetResult();
                }
                m_disposed = true;
            }
            m_scheduler = null;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The callback is typed object so both delegate kinds share this path; NoOpJob tells them
        /// apart by casting.
        /// </summary>
        private void InternalAddInfiniteJob(string jobName, TimeSpan repeatInterval, DateTime startAt, object callback, string jobGroup = null)
        {
            if (!m_scheduler.IsShutdown)
            {
                var trigger = TriggerBuilder.Create()
                                            .WithIdentity(jobName, jobGroup ?? m_groupName)
                                            .StartAt(startAt.ToUniversalTime())
                                            .WithSimpleSchedule(x =>
                                            {
                                                var schedule = x.WithInterval(repeatInterval)
                                                                .RepeatForever();

                                                if (m_ignoreMisFiresForRecurringJobs)
                                                {
                                                    schedule.WithMisfireHandlingInstructionNextWithRemainingCount();
                                                }
                                            })
                                            .Build();

                var jobData = new JobDataMap()
                {
                    { TimedJobCallbackPropName, callback },
                    { TimedJobCancellationTokenPropName, m_cancellation.Token }
                };

                // NoOpJob disallows concurrent execution, so a fire waits while the previous run
                // of the same job key is still executing.
                var job = JobBuilder.Create()
                                    .WithIdentity(jobName, jobGroup ?? m_groupName)
                                    .UsingJobData(jobData)
                                    .OfType<NoOpJob>()
                                    .Build();

                m_scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
                m_jobKeyList.Add(job.Key);
            }
        }

        public void StopJob(string jobName, string jobGroup = null)
        {
            if (!m_scheduler.IsShutdown)
            {
                // This removes only the trigger that shares the job's name. The job itself was not
                // built as durable, so Quartz drops it once it has no trigger left.
                m_scheduler.UnscheduleJob(new TriggerKey(jobName, jobGroup ?? m_groupName)).GetAwaiter().GetResult();
            }
        }
    }
}
