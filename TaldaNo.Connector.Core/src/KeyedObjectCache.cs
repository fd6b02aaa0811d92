using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

namespace TaldaNo.Connector.Core
{
	/// <summary>
	/// A key/value object cache to keep recently fetched values in memory
	/// </summary>
	public class KeyedObjectCache<KeyType, CacheType> where CacheType : IKeyedObjectCacheEntry
	{
		/// <summary>
		/// A cache specific exception that indicates a duplicate Add attempt
		/// </summary>
		public class DuplicateKeyException : Exception
		{
			public DuplicateKeyException() : base() { }
		}

		/// <summary>
		/// Map Key to <code>CacheType</code>
		/// 
		/// <p>Synchronized internally</p>
		/// </summary>
		protected ConcurrentDictionary<KeyType, CacheType> m_cache = new ConcurrentDictionary<KeyType, CacheType>();

		/// <summary>
		/// Count of number of cached objects
		/// </summary>
		public virtual int Count
		{
			get { return m_cache.Count; }
		}

		/// <summary>
		/// Retrieve a cached object
		/// </summary>
		/// <param name="key">key of the desired object</param>
		/// <exception cref="KeyNotFoundException">If key is not found</exception>
		public virtual CacheType this[KeyType key]
		{
			get { return Get(key); }
		}

		/// <summary>
		/// The maximum number of objects to cache before starting to expire them
		/// <p>Default size limit is 32 bits (big!)</p>
		/// 
		/// The sweeper removes the oldest items first
		/// 
		/// </summary>
		public virtual int SizeLimit { get; set; }
		public virtual TimeSpan SweepTime { get; set; }
		public virtual bool UpdateCacheItemTimestampOnRead { get; set; }

		/// <summary>
		/// m_invalidate_timer is a ticker that sweeps recently cached items
		/// </summary>
		private Timer m_invalidate_timer = null; 
        #region Constructors

		/// <summary>
		/// Constructs a KeyedObjectCache with 5s sweeping interval and MaxInt32 sized
		/// </summary>
		public KeyedObjectCache()
			: this(TimeSpan.FromSeconds(5), int.MaxValue)
		{ }

		/// <summary>
		/// Constructs a KeyedObjectCache with MaxInt32 sized
		/// </summary>
		/// <param name="sweepTime">specify sweep frequency</param>
		public KeyedObjectCache(TimeSpan sweepTime)
			: this(sweepTime, int.MaxValue)
		{ }

		/// <summary>
		/// Constructs a KeyedObjectCache with 5s sweeping interval
		/// </summary>
		/// <param name="sizeLimit">specify max cache size</param>
		public KeyedObjectCache(int sizeLimit)
			: this(TimeSpan.FromSeconds(5), sizeLimit)
		{ }

		/// <summary>
		/// Constructs a KeyedObjectCache
		/// </summary>
		/// <param name="sweepTime">specify sweep frequency</param>
		/// <param name="sizeLimit">specify max cache size</param>
		public KeyedObjectCache(TimeSpan sweepTime, int sizeLimit)
			: this(sweepTime, sizeLimit, false)
		{ }

		/// <summary>
		/// Constructs a KeyedObjectCache
		/// </summary>
		/// <param name="sweepTime">specify sweep frequency</param>
		/// <param name="sizeLimit">specify max cache size</param>
        /// <param name="updateCacheItemTimestampOnRead">if true, last modified timestamp for cached objects will update after every read</param>
        public KeyedObjectCache(TimeSpan sweepTime, int sizeLimit, bool updateCacheItemTimestampOnRead)
        {
			this.SweepTime = sweepTime;
			this.SizeLimit = sizeLimit;

			// Period -1 makes this a one-shot timer. InvalidatePass_Internal re-arms it after each
			// pass, so passes never overlap and the next one starts SweepTime after the last one
			// ends.
			m_invalidate_timer = new Timer(InvalidatePass_Internal, null, this.SweepTime, TimeSpan.FromMilliseconds(-1));
			this.UpdateCacheItemTimestampOnRead = updateCacheItemTimestampOnRead;
		}
		#endregion

		/// <summary>
		/// Add a new cache entry.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="item"></param>
		/// <exception cref="DuplicateKeyException">If key already exists in cache</exception>
        public virtual void Add(KeyType key, CacheType item)
        {
			Add(key, item, false);
        }

		/// <summary>
		/// Add a new cache entry.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="item"></param>
		/// <param name="overwrite">if true, existing key will be replaced</param>
		/// <exception cref="DuplicateKeyException">If key already exists in cache</exception>
		public virtual void Add(KeyType key, CacheType item, bool overwrite)
		{
			if (!overwrite)
			{
				if (!m_cache.TryAdd(key, item))
				{
					throw new DuplicateKeyException();
				}
			}
			else
			{
				// The replaced entry is invalidated before the new item takes its place. The
				// update delegate may run more than once if other threads write the same key at
				// the same time.
				m_cache.AddOrUpdate(key, item, (k, oldValue) =>
				{
					oldValue.Invalidate();
					return item;
				});
			}
		}

		/// <summary>
		/// Determines cache entry validity based on type and timestamp
		/// </summary>
		/// <param name="ct"></param>
		/// <returns></returns>
		private static bool CacheEntryExpired(IKeyedObjectCacheEntry ct)
		{
			// A zero or negative TimeToLive means the entry never expires by time. Only the size
			// limit or an explicit Remove drops it.
			if (ct.TimeToLive.TotalMilliseconds <= 0)
				return false;

			// Example: with Timestamp 10:00:00 and TimeToLive 30s, the entry counts as expired
			// from just after 10:00:30.
			return ((DateTime.Now - ct.Timestamp) > ct.TimeToLive) ? true : false;
		}

		/// <summary>
		/// Checks if key exists in cache
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public virtual bool Contains(KeyType key)
		{
			return m_cache.ContainsKey(key);
		}

		/// <summary>
		/// Retrieve an existing cached object
		/// </summary>
		/// <exception cref="KeyNotFoundException">If key is not in cache</exception>
		/// <param name="key">the key of interest</param>
		/// <returns></returns>
        public virtual CacheType Get(KeyType key)
        {
			CacheType ret = default(CacheType);

			// When UpdateCacheItemTimestampOnRead is set, a successful read moves the expiry out
			// by a full TimeToLive.
			if (!m_cache.TryGetValue(key, out ret))
			{
				throw new KeyNotFoundException();
			}

			if (this.UpdateCacheItemTimestampOnRead)
			{
				ret.Timestamp = DateTime.Now;
			}

			return ret;
        }

		private static DateTime GetDateTime(KeyValuePair<KeyType, CacheType> p)
		{
			try
			{
				// The sort key is the expiry time. If adding TimeToLive would pass
				// DateTime.MaxValue this throws, and the plain Timestamp is used instead.
				return p.Value.Timestamp + p.Value.TimeToLive;
			}
			catch (ArgumentOutOfRangeException e)
			{
				
				CoreLogger.GetLogger("KeyedObjectCache")
					.ErrorFormat("Encountered bad cache key. Key type: {0}, Value type: {1}, Key: {2}, Value: {3}, Exception: {4}",
					p.Key?.GetType(),
					p.Value?.GetType(),
					p.Key?.ToString(),
					p.Value?.ToString(), 
					e);
				return p.Value.Timestamp;
			}
		}


		/// <summary>
		/// The model for any invalidation sweeper. This is to be overriden for derived implementations
		/// </summary>
		protected virtual void InvalidatePass()
		{
			CacheType val;
			ILogger logger = CoreLogger.GetLogger("KeyedObjectCache"); 
			List<KeyType> cullthese = new List<KeyType>();
			
			//
			// Cull anything that is invalid by timestamp or type
			//
			foreach (var k in m_cache)
			{
				// An entry whose expiry check throws is also marked for removal.
				try {
					if (CacheEntryExpired(k.Value))
					{
						cullthese.Add(k.Key);
					}
				} catch (Exception ex) {
					object[] logArgs = { k.Key, ex };
					logger.WarnFormat("Removing cache key '{0}' due to exception. Ex: {1}", logArgs);

					cullthese.Add(k.Key);
				}
			}

			//
			// Purge entries qualifying for removal
			//
			foreach (var key in cullthese)
			{
				try {
					// Checked again before removing, because a read or an overwrite may have
					// refreshed the entry since it was marked. Add and Get do not take the sweep
					// lock. Read straight from m_cache, so the check itself refreshes nothing.
					if (m_cache.TryGetValue(key, out val) && CacheEntryExpired(val))
					{
						Remove(key);
					}
				} catch (Exception ex) {
					object[] logArgs = { key, ex };
					logger.WarnFormat("Removing cache key '{0}' due to exception when rechecking removed keys. Ex: {1}", logArgs);

					Remove(key);
				}
			}

			//
			// The sweeper shall kill the oldest cached items above the requested threshold
			//
			if (SizeLimit < int.MaxValue)
			{
				if (m_cache.Count > SizeLimit) //otherwise -- no need to kill anything yet
				{
					// Keeps the SizeLimit entries with the latest expiry. Example: 120 entries and
					// a limit of 100 removes the 20 that expire first. These are removed without
					// calling Invalidate.
					cullthese = m_cache.OrderByDescending(p => GetDateTime(p)).Select(p => p.Key).Skip(this.SizeLimit).ToList();

					foreach (var key in cullthese)
					{
						m_cache.TryRemove(key, out val);
					}
				}
			}
		}

		private void InvalidatePass_Internal(object args)
		{
			// Serialises sweeps only. The other members do not lock m_cache.
			lock (m_cache)
			{
				try
				{
					InvalidatePass();
				}
				catch (Exception e)
				{
					CoreLogger.GetLogger("KeyedObjectCache").ErrorFormat("Unhandled exception in cache cleanup timer proc. Supressing it. Error: {0}", e);
				}
				finally
				{
					// Re-armed in finally so that a failed pass does not stop all later sweeps.
					m_invalidate_timer.Change(SweepTime, TimeSpan.FromMilliseconds(-1));
				}
			}
		}

		/// <summary>
		/// Remove a cached item explicitly.
		/// If the key is not found, the function forgives and silently exits
		/// </summary>
		/// <param name="key"></param>
		public virtual void Remove(KeyType key)
		{
			CacheType res = default(CacheType);

			if (m_cache.TryRemove(key, out res))
			{
				res.Invalidate();
			}
		}

		/// <summary>
		/// Gets a value from cache
		/// </summary>
		/// <param name="key"></param>
		/// <param name="obj"></param>
		/// <returns>true if operation succeeds</returns>
		public virtual bool TryGetValue(KeyType key, out CacheType obj)
		{
			try
			{
				if (!m_cache.TryGetValue(key, out obj))
				{
					return false;
				}

				if (this.UpdateCacheItemTimestampOnRead)
				{
					obj.Timestamp = DateTime.Now;
				}

				return true;
			}
			catch (Exception e)
			{
				CoreLogger.GetLogger("KeyedObjectCache").ErrorFormat("Encountered cache error. Object is likely corrupt. Return default(T)), Interface: {0}. Exception: {1}", typeof(CacheType).ToString(), e);
				obj = default(CacheType);
				return false;
			}
		}
	}
}
