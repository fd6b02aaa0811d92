/*
 * A Quartz job listener that BackgroundJobManager registers under a fixed name, so each scheduler
 * holds at most one. It calls ThreadContext.Clear just before and just after each job execution
 * the scheduler reports to it, and takes no action on vetoes.
 */
using TaldaNo.Connector.Core;
using Quartz;
using System.Threading;
using System.Threading.Tasks;

namespace ZENMEZO.Core.Helpers.Quartz
{
    internal sealed class DefaultJobListner : IJobListener
    {
        internal static readonly string ListnerName;

        public string Name => ListnerName;

        static DefaultJobListner()
        {
            // This is the name that BackgroundJobManager's constructor looks up before adding a
            // listener.
            ListnerName = "DefaultBackgroundWorkerJobListener";
        }

        public DefaultJobListner()
        {
        }

        public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThreadContext.Clear();
            return Task.CompletedTask;
        }

        public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThreadContext.Clear();
            return Task.CompletedTask;
        }
    }
}
