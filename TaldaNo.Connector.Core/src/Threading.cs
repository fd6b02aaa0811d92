using System.Threading;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Queues work on the default custom thread pool when UseCustomThreadPool is set and that pool
    /// exists, else on the .NET thread pool.
    /// </summary>
    public static class Threading
    {
        public static void QueueUserWorkItem(WaitCallback callback)
        {
            CustomThreadPool pool = CustomThreadPool.UseCustomThreadPool
                ? CustomThreadPool.GetCustomThreadPool(CustomThreadPool.DEFAULT_CUSTOM_THREADPOOL_NAME)
                : null;

            if (pool != null)
                pool.QueueUserWorkItem(() => callback(null));
            else
                ThreadPool.QueueUserWorkItem(callback);
        }
    }
}
