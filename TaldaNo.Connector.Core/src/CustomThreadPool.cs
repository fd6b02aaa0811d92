/*
 * Keeps a process-wide registry of named worker pools, each running queued Action delegates on its
 * own threads. CreateCustomThreadPool builds a pool and registers it by name, while
 * GetCustomThreadPool fetches it later, so creation must come first. Both lock one shared object
 * around the static dictionary. QueueUserWorkItem passes a delegate to the pool's
 * AsyncProducerConsumer, whose consumer callback just invokes it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// A named pool of worker threads that run queued work items
    /// </summary>
    public class CustomThreadPool
    {
        private static readonly ILogger s_logger = CoreLogger.GetLogger(nameof(CustomThreadPool));

        public const string DEFAULT_CUSTOM_THREADPOOL_NAME = "DefaultCustomThreadPool";
        private static readonly Dictionary<string, CustomThreadPool> s_customThreadPools = new Dictionary<string, CustomThreadPool>();
        private static readonly object s_customThreadPoolsLock = new object();

        private AsyncProducerConsumer<Action> asyncProducerConsumer;

        public string Name { get; private set; }

        public static bool UseCustomThreadPool { get; set; }

        public CustomThreadPool(string name, int numThreadsPerCore)
        {
            Name = name;

            s_logger.DebugFormat("name={0}, numThreadsPerCore={1}, Environment.ProcessorCount={2}",
                Name, numThreadsPerCore, Environment.ProcessorCount);

            // Thread count scales with the machine: 2 per core on 8 processors gives 16 threads,
            // and 0 per core gives 0.
            int numThreads = numThreadsPerCore * Environment.ProcessorCount;

            asyncProducerConsumer = new AsyncProducerConsumer<Action>(
                name,
                ConsumeUserWorkItem,
                numThreads,
                0,
                ThreadPriority.Normal,
                true);

            s_logger.DebugFormat("CustomThreadPool {0} created with {1} worker threads",
                Name, numThreads);
        }

        private static void ConsumeUserWorkItem(Action callback)
        {
            callback.Invoke();
        }

        public static void CreateDefaultCustomThreadPool(int numThreadsPerCore)
        {
            // The default name can be registered only once, so a second call throws.
            CreateCustomThreadPool(DEFAULT_CUSTOM_THREADPOOL_NAME, numThreadsPerCore);
        }

        public static CustomThreadPool CreateCustomThreadPool(string name, int numThreadsPerCore)
        {
            lock (s_customThreadPoolsLock)
            {
                CustomThreadPool customThreadPool = null;
                // Checking and inserting under the same lock stops two callers from both
                // registering one name. On a duplicate, the existing pool is left in place.
                if (s_customThreadPools.TryGetValue(name, out customThreadPool))
                {
                    throw new ApplicationException("CustomThreadPool with name " + name + " already created");
                }

                customThreadPool = new CustomThreadPool(name, numThreadsPerCore);
                s_customThreadPools[name] = customThreadPool;
                return customThreadPool;
            }
        }

        public static CustomThreadPool GetCustomThreadPool(string name)
        {
            lock (s_customThreadPoolsLock)
            {
                CustomThreadPool customThreadPool = null;
                // An unknown name yields null, so callers must check before queueing work.
                s_customThreadPools.TryGetValue(name, out customThreadPool);
                return customThreadPool;
            }
        }

        public void QueueUserWorkItem(Action obj)
        {
            asyncProducerConsumer.Produce(obj);
        }
    }
}
