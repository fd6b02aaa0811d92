using System;
using System.Collections.Generic;
using System.Threading;
using TaldaNo.Connector.Core.Interfaces;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// A queue of items consumed by a fixed set of named worker threads; Produce only queues.
    /// </summary>
    public class AsyncProducerConsumer<T>
    {
        private static readonly ILogger s_logger = CoreLogger.GetLogger("AsyncProducerConsumer");

        private readonly IQueue<T> m_queue = new WorkQueue();
        private readonly Action<T> m_consumer;

        public string Name { get; private set; }

        /// <param name="name">Pool name; the worker threads are named "name #n".</param>
        /// <param name="consumer">Called on a worker thread for every produced item.</param>
        /// <param name="threads">Number of worker threads.</param>
        /// <param name="maxStackSize">Stack size of each worker thread, 0 for the default.</param>
        /// <param name="priority">Priority of the worker threads.</param>
        /// <param name="isBackground">Whether the worker threads let the process exit.</param>
        public AsyncProducerConsumer(string name, Action<T> consumer, int threads, int maxStackSize, ThreadPriority priority, bool isBackground)
        {
            Name = name;
            m_consumer = consumer;

            for (int i = 0; i < threads; i++)
            {
                new Thread(Consume, maxStackSize)
                {
                    Name = string.Format("{0} #{1}", name, i),
                    Priority = priority,
                    IsBackground = isBackground
                }.Start();
            }
        }

        public void Produce(T item)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(item);
                Monitor.Pulse(m_queue);
            }
        }

        private void Consume()
        {
            while (true)
            {
                T item;
                lock (m_queue)
                {
                    while (m_queue.IsEmpty)
                        Monitor.Wait(m_queue);
                    item = m_queue.Dequeue();
                }

                // A failing item must not end the worker thread.
                try
                {
                    m_consumer(item);
                }
                catch (Exception ex)
                {
                    s_logger.ErrorFormat("{0}: work item failed: {1}", Name, ex);
                }
            }
        }

        private sealed class WorkQueue : Queue<T>, IQueue<T>
        {
            public bool IsEmpty
            {
                get { return Count == 0; }
            }
        }
    }
}
