/*
 * Quartz runs this job type for delegate-based repeating jobs. On each fire it calls
 * ThreadContext.Clear, reads the callback that BackgroundJobManager stored in the job data, and
 * invokes it. It passes the stored cancellation token when the callback accepts one.
 */
using TaldaNo.Connector.Core;
using Quartz;
using System.Threading.Tasks;

namespace ZENMEZO.Core.Helpers.Quartz
{
    [DisallowConcurrentExecutionAttribute]
    internal class NoOpJob : IJob
    {
        public NoOpJob()
        {
        }

        public Task Execute(IJobExecutionContext context)
        {
            ThreadContext.Clear();
            var callback = context.MergedJobDataMap[BackgroundJobManager.TimedJobCallbackPropName];

            var cancellableCallback = callback as BackgroundJobManager.TimedCancellableJobDelegate;
            var plainCallback = callback as BackgroundJobManager.TimedJobDelegate;

            // If the stored value is neither delegate type, nothing is invoked. The callback runs
            // synchronously before the completed task is returned.
            if (cancellableCallback == null)
            {
                plainCallback?.Invoke();
            }
            else
            {
                cancellableCallback(((System.Threading.CancellationToken)context.MergedJobDataMap[BackgroundJobManager.TimedJobCancellationTokenPropName]));
            }
            return Task.CompletedTask;
        }
    }
}
