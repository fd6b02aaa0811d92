using TaldaNo.Connector.Core;
using Quartz;

namespace ZENMEZO.Core.Helpers.Quartz
{
    /// <summary>
    /// Applies to every job the scheduler runs, including jobs this manager did not add.
    /// </summary>
    internal sealed class DefaultJobListner : IJobListener
    {
        internal static readonly string ListnerName;

        public string Name => ListnerName;

        static DefaultJobListner()
        {
            ListnerName = "DefaultBackgroundWorkerJobListener";
        }

        public DefaultJobListner()
        {
        }

        public void JobExecutionVetoed(IJobExecutionContext context)
        {
        }

        /// <summary>
        /// Clearing before and after each run stops pooled worker threads from carrying context
        /// from one job to the next.
        /// </summary>
        public void JobToBeExecuted(IJobExecutionContext context)
        {
            ThreadContext.Clear();
        }

        public void JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException)
        {
            ThreadContext.Clear();
        }
    }
}
