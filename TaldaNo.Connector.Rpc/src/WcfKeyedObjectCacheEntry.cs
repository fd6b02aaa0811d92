using System;
using System.ServiceModel;
using ZENMEZO.Core.Helpers.Log4net;
using TaldaNo.Connector.Core;

namespace TaldaNo.Connector.Rpc
{
	/// <summary>
	/// Generic so that the compiler can check the members used on the cached client.
	/// The client is disposed when the entry is invalidated.
	/// </summary>
	public class WcfKeyedObjectCacheEntry<T> : IKeyedObjectCacheEntry
		where T : IClientChannel
	{
		public TimeSpan TimeToLive { get; set; }
		public DateTime Timestamp { get; set; }
		public T Value { get; set; }
		public WcfKeyedObjectCacheEntry(T obj, TimeSpan ttl)
		{
			Value = obj;
			TimeToLive = ttl;
			// Local time, so any expiry check against Timestamp plus TimeToLive must also use
			// DateTime.Now.
			Timestamp = DateTime.Now;
		}

		public void Invalidate()
		{
			// A null Value, such as after an earlier Invalidate, skips cleanup and only resets it.
			if (Value != null)
			{
                // Try to clean up the Wcf client object.
                try
                {
                    s_logger.VerboseDebug(string.Format("Invalidate: Disposing the WcfClient for - {0} and state is - {1}. TimeToLive is {2}. TimeStamp is {3}. Value Name: {4}", Value.RemoteAddress, Value.State, TimeToLive, Timestamp, typeof(T).AssemblyQualifiedName));
                    Value.Dispose();
                }
                catch (Exception)
                {
                    try
                    {
                        s_logger.Warn(string.Format("Invalidate: Aborting the WcfClient for - {0} and state is - {1}. TimeToLive is {2}. TimeStamp is {3}. Value Name: {4}", Value.RemoteAddress, Value.State, TimeToLive, Timestamp, typeof(T).AssemblyQualifiedName));
                        // Dispose can throw for a faulted channel, so Abort is the fallback; any
                        // failure here is swallowed so invalidation always finishes.
                        Value.Abort();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
			// Cleared even when Dispose or Abort failed, so the entry never hands out a closed or
			// faulted client.
			Value = default(T);
		}

		private static readonly log4net.ILog s_logger = log4net.LogManager.GetLogger("WcfKeyedObjectCacheEntry");
	}
}
