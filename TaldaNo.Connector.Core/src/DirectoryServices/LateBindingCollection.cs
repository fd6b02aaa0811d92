/*
 * Provides a read-only, lazily filled collection. Subclasses supply the keys through
 * GetKeysEnumerator and resolve each key to a value through GetReturnValue. Resolved values go
 * into m_cachedValues and keys that produced no value go into m_cachedNoValueKeys, both indexed by
 * GetKeyCachedID, so each cache ID is resolved at most once until ClearCache. The nested
 * Enumerator walks the keys and yields only those with a value, reading one item ahead. Count and
 * Contains first run a full enumeration; Add, Clear and Remove throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
  public abstract class LateBindingCollection<TKey, TValue> : ICollection<TValue>, IDisposable, ISerializable
  {
    /// <summary>
    /// Keyed by the cache ID from GetKeyCachedID rather than by the raw key; its entry count
    /// becomes the collection's Count.
    /// </summary>
    private Dictionary<object, TValue> m_cachedValues;
    private Collection<object> m_cachedNoValueKeys;
    /// <summary>
    /// Set after one full pass so that RetrieveAllItems skips later passes; cleared again by
    /// ClearCache.
    /// </summary>
    private bool m_hasRetrievedAllItems;
    private bool m_hasDisposed;

    /// <summary>
    /// Forces every key to be resolved first. For example, with five keys of which two resolve to
    /// nothing, Count is 3.
    /// </summary>
    public virtual int Count
    {
      get
      {
        CheckDisposed();
        RetrieveAllItems();
        return m_cachedValues.Count;
      }
    }

    protected bool HasDisposed
    {
      get
      {
        return m_hasDisposed;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        CheckDisposed();
        return true;
      }
    }

    protected LateBindingCollection()
    {
      m_cachedValues = new Dictionary<object, TValue>();
      m_cachedNoValueKeys = new Collection<object>();
    }

    protected LateBindingCollection(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException("info");
      m_cachedNoValueKeys = (Collection<object>)info.GetValue("LateBindingCollection::m_cachedNoValueKeys", typeof(Collection<object>));
      m_cachedValues = (Dictionary<object, TValue>)info.GetValue("LateBindingCollection::m_cachedValues", typeof(Dictionary<object, TValue>));
      m_hasDisposed = info.GetBoolean("LateBindingCollection::m_hasDisposed");
      m_hasRetrievedAllItems = info.GetBoolean("LateBindingCollection::m_hasRetrievedAllItems");
    }

    public void Add(TValue item)
    {
      throw new NotSupportedException();
    }

    protected void CheckDisposed()
    {
      if (m_hasDisposed)
        throw new ObjectDisposedException(ToString());
    }

    public void Clear()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Drops both caches and the retrieved-all flag, so the next read resolves every key again
    /// through GetReturnValue.
    /// </summary>
    protected virtual void ClearCache()
    {
      m_cachedNoValueKeys.Clear();
      m_cachedValues.Clear();
      m_hasRetrievedAllItems = false;
    }

    /// <summary>
    /// Matches with the dictionary's default equality comparer for TValue, after all keys have been
    /// resolved.
    /// </summary>
    public bool Contains(TValue item)
    {
      CheckDisposed();

      RetrieveAllItems();
      return m_cachedValues.ContainsValue(item);
    }

    /// <summary>
    /// Count runs first and resolves all keys, and the copy then enumerates again, served from the
    /// cache. For example, a Count of 3 copied into an array of length 4 at index 2 throws, because
    /// 2 + 3 &gt; 4.
    /// </summary>
    public void CopyTo(TValue[] array, int arrayIndex)
    {
      CheckDisposed();

      if (array == null)
        throw new ArgumentNullException("array");
      if (arrayIndex < 0)
        throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "Index out of range.");
      if ((arrayIndex + Count) > array.Length)
        throw new ArgumentException("Index out of range.", "array");

      foreach (TValue item in this)
        array[arrayIndex++] = item;
    }

    /// <summary>
    /// Same once-only flag flip as the service base. The caches are left in place, and only the
    /// flag changes.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      lock (this)
      {
        if (m_hasDisposed) return;
        m_hasDisposed = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~LateBindingCollection()
    {
      Dispose(false);
    }

    public IEnumerator<TValue> GetEnumerator()
    {
      CheckDisposed();
      return new Enumerator(this);
    }

    /// <summary>
    /// Maps a key to the identity both caches use; the base uses the key itself, and overrides can
    /// make distinct keys share one entry.
    /// </summary>
    protected virtual object GetKeyCachedID(TKey key)
    {
      return key;
    }

    protected abstract IEnumerator GetKeysEnumerator();

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException("info");
      info.AddValue("LateBindingCollection::m_cachedNoValueKeys", m_cachedNoValueKeys, m_cachedNoValueKeys.GetType());
      info.AddValue("LateBindingCollection::m_cachedValues", m_cachedValues, m_cachedValues.GetType());
      info.AddValue("LateBindingCollection::m_hasDisposed", m_hasDisposed);
      info.AddValue("LateBindingCollection::m_hasRetrievedAllItems", m_hasRetrievedAllItems);
    }

    protected abstract bool GetReturnValue(TKey key, out TValue value);

    /// <summary>
    /// Checks the value cache, then the no-value list, and calls GetReturnValue only for a key
    /// found in neither, recording the outcome in one of the two. Contains on the Collection is a
    /// linear scan.
    /// </summary>
    private bool GetReturnValueCached(TKey key, out TValue value)
    {
      bool hasValue;

      object keyID = GetKeyCachedID(key);
      if (m_cachedValues.ContainsKey(keyID))
      {
        value = m_cachedValues[keyID];
        hasValue = true;
      }
      else
      {
        if (!m_cachedNoValueKeys.Contains(keyID))
        {
          hasValue = GetReturnValue(key, out value);
          if (!hasValue)
          {
            m_cachedNoValueKeys.Add(keyID);
          }
          else
          {
            m_cachedValues.Add(keyID, value);
          }
        }
        else
        {
          value = default(TValue);
          hasValue = false;
        }
      }
      return hasValue;
    }

    public bool Remove(TValue item)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The empty loop runs for its side effect: enumerating resolves and caches every key.
    /// </summary>
    protected void RetrieveAllItems()
    {
      if (!m_hasRetrievedAllItems)
      {
        foreach (TValue item in this)
        {
        }
        m_hasRetrievedAllItems = true;
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Reads one item ahead: m_next holds the next resolved value and m_isNextValid says whether
    /// one exists, so MoveNext shifts next into current and fetches another.
    /// </summary>
    private class Enumerator : IEnumerator<TValue>
    {
      private bool m_isCurrentValid;
      private TValue m_current;
      private bool m_isNextValid;
      private TValue m_next;
      private readonly LateBindingCollection<TKey, TValue> m_collection;
      private IEnumerator m_keysEnumerator;
      private bool m_hasDisposed;

      public TValue Current
      {
        get
        {
          CheckDisposed();
          if (!m_isCurrentValid)
            throw new InvalidOperationException();
          return m_current;
        }
      }

      /// <summary>
      /// Created on first use, which happens during construction because the constructor prefetches
      /// through GetNextItem.
      /// </summary>
      private IEnumerator KeysEnumerator
      {
        get
        {
          CheckDisposed();
          if (m_keysEnumerator == null)
            m_keysEnumerator = m_collection.GetKeysEnumerator();
          return m_keysEnumerator;
        }
      }

      object System.Collections.IEnumerator.Current
      {
        get
        {
          return Current;
        }
      }

      /// <summary>
      /// CheckDisposed here tests this enumerator's own flag, not the collection's; the prefetch
      /// means the first key is resolved at construction.
      /// </summary>
      public Enumerator(LateBindingCollection<TKey, TValue> collection)
      {
        CheckDisposed();
        m_collection = collection;
        GetNextItem();
      }

      protected void CheckDisposed()
      {
        if (m_hasDisposed)
          throw new ObjectDisposedException(ToString());
      }

      protected virtual void Dispose(bool isDisposing)
      {
        lock (this)
        {
          if (!m_hasDisposed && isDisposing)
          {
            if ((m_keysEnumerator != null) && (m_keysEnumerator is IDisposable))
              ((IDisposable)m_keysEnumerator).Dispose();
          }
          m_hasDisposed = true;
        }
      }

      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

      ~Enumerator()
      {
        Dispose(false);
      }

      /// <summary>
      /// Skips keys that resolve to nothing. For example, with keys A, B and C where only C has a
      /// value, m_next holds C's value after three key reads.
      /// </summary>
      private void GetNextItem()
      {
        bool isNextValid;
        TKey key = default(TKey);

        CheckDisposed();
        isNextValid = false;
        while ((!isNextValid) && KeysEnumerator.MoveNext())
        {
          key = (TKey)m_keysEnumerator.Current;
          isNextValid = m_collection.GetReturnValueCached(key, out m_next);
        }

        m_isNextValid = isNextValid;
      }

      /// <summary>
      /// Once the end is reached, m_isNextValid stays false, so later calls keep returning false
      /// without reading more keys.
      /// </summary>
      public bool MoveNext()
      {
        CheckDisposed();

        m_current = m_next;
        m_isCurrentValid = m_isNextValid;
        if (m_isCurrentValid)
          GetNextItem();
        return m_isCurrentValid;
      }

      /// <summary>
      /// Resets the key enumerator and prefetches again, so the next MoveNext yields the first key
      /// that has a value.
      /// </summary>
      public void Reset()
      {
        CheckDisposed();

        KeysEnumerator.Reset();
        m_current = default(TValue);
        m_isCurrentValid = false;
        GetNextItem();
      }
    }
  }

}
