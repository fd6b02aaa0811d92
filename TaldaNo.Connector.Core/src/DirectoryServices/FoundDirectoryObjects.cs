/*
 * Wraps the results of a directory search and turns each raw SearchResult into a DirectoryObject
 * only when it is read, using the owning DirectoryService and the list of properties the search
 * loaded. The collection has two states. In the live state, m_results holds the search results and
 * enumeration goes through the nested Enumerator. In the materialized state, m_dsObjects holds
 * ready-built objects. GetObjectData moves a live collection into the materialized state and
 * disposes the search results, and the deserialization constructor restores only the service and
 * that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
  [Serializable]
  public class FoundDirectoryObjects : IDirectoryObjectCollection
  {
    private DirectoryService m_ds;
    private SearchResultCollection m_results;
    private bool m_useOnlyCachedValues;
    /// <summary>
    /// Null while the results are live; set once GetObjectData materializes them or deserialization
    /// restores them.
    /// </summary>
    private List<DirectoryObject> m_dsObjects;
    /// <summary>
    /// Passed unchanged to every DirectoryObject.CreateInstance call made from these results.
    /// </summary>
    private string[] m_loadedProperties;
    private bool m_hasDisposed;

    /// <summary>
    /// Counts whichever source is active; in the live state no DirectoryObject is built to get the
    /// count.
    /// </summary>
    public int Count
    {
      get
      {
        if (m_dsObjects == null)
          return m_results.Count;
        else
          return m_dsObjects.Count;
      }
    }

    /// <summary>
    /// The public constructor fixes useOnlyCachedValues to false, and that value is what
    /// enumeration and GetOne pass on.
    /// </summary>
    public FoundDirectoryObjects(DirectoryService ds, SearchResultCollection results, params string[] loadedProperties)
    {
      m_ds = ds;
      m_results = results;
      m_useOnlyCachedValues = false;
      m_loadedProperties = loadedProperties;
    }

    internal FoundDirectoryObjects(DirectoryService ds, SearchResultCollection results, bool useOnlyCachedValues, params string[] loadedProperties)
    {
      m_ds = ds;
      m_results = results;
      m_useOnlyCachedValues = useOnlyCachedValues;
      m_loadedProperties = loadedProperties;
    }

    protected FoundDirectoryObjects(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException("info");
      m_ds = (DirectoryService)info.GetValue("FoundDirectoryObject::m_ds", typeof(DirectoryService));
      m_dsObjects = (List<DirectoryObject>)info.GetValue("FoundDirectoryObject::m_dsObjects", typeof(List<DirectoryObject>));
    }

    /// <summary>
    /// Disposes the search results only on an explicit Dispose; from the finalizer it just sets the
    /// flag.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      if (!m_hasDisposed & isDisposing)
      {
        if (m_results != null)
          m_results.Dispose();
      }
      m_hasDisposed = true;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~FoundDirectoryObjects()
    {
      Dispose(false);
    }

    /// <summary>
    /// Retrieves the first directory object in the collection.
    /// </summary>
    /// <returns>If any object is found, the method returns <see cref="DirectoryObject"/>.</returns>
    public DirectoryObject FirstOne()
    {
      // Unlike GetOne, this parameterless form always asks for cached values only, whatever flag
      // the collection was built with.
      return FirstOne(true);
    }

    /// <summary>
    /// Retrieves the first directory object in the collection.
    /// </summary>
    /// <param name="useOnlyCachedValues">Indicates whether the directory object is loaded only with
    /// the properties loaded by the search or with all properties.</param>
    /// <returns>If any object is found, the method returns <see cref="DirectoryObject"/> object
    /// end <c>null</c> otherwise.</returns>
    public DirectoryObject FirstOne(bool useOnlyCachedValues)
    {
      // Returns null both when the search found nothing and when the collection has been
      // materialized, because m_results is null in the latter case.
      DirectoryObject result = null;
      if (m_results != null)
      {
        //Get First
        IEnumerator myEnumerator = m_results.GetEnumerator();
        try
        {
          if (myEnumerator.MoveNext())
          {
            SearchResult tempResult = (SearchResult)myEnumerator.Current;

            result = DirectoryObject.CreateInstance(m_ds, tempResult, m_loadedProperties, useOnlyCachedValues);
          }
        }
        finally
        {
          IDisposable disposable = myEnumerator as IDisposable;
          if (disposable != null)
            disposable.Dispose();
        }
      }
      return result;
    }

    public IEnumerator<DirectoryObject> GetEnumerator()
    {
      IEnumerator<DirectoryObject> en;
      // After materialization the list's own enumerator is returned; otherwise a nested Enumerator
      // wraps the live search results.
      if (m_dsObjects != null)
        en = m_dsObjects.GetEnumerator();
      else
        en = new Enumerator(this, m_useOnlyCachedValues);

      return en;
    }

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Materializes before writing: every search result becomes a DirectoryObject, then the
      // results are disposed and dropped. This changes the live instance too, so its later reads
      // come from the list.
      if (m_results != null)
      {
        List<DirectoryObject> dirObjs = new List<DirectoryObject>();

        foreach (SearchResult tempResult in m_results)
          dirObjs.Add(DirectoryObject.CreateInstance(m_ds, tempResult, m_loadedProperties, m_useOnlyCachedValues));

        m_dsObjects = dirObjs;
        m_results.Dispose();
        m_results = null;
      }

      if (info == null)
        throw new ArgumentNullException("info");
      info.AddValue("FoundDirectoryObject::m_ds", m_ds, typeof(DirectoryService));
      info.AddValue("FoundDirectoryObject::m_dsObjects", m_dsObjects, typeof(List<DirectoryObject>));
    }

    /// <summary>
    /// Retrieves the first directory object in the collection.
    /// </summary>
    /// <returns>If any object is found, the method returns <see cref="DirectoryObject"/>.</returns>
    public DirectoryObject GetOne()
    {
      // Live results give the first object as FirstOne does, kept undisposed; after serialization
      // the materialized list is read.
      DirectoryObject result = null;

      if (m_dsObjects == null)
        return FirstOne(m_useOnlyCachedValues);

      // Reads from the materialized list; with an empty list the result stays null.
      using (IEnumerator<DirectoryObject> myEnumerator = GetEnumerator())
      {
        if (myEnumerator.MoveNext())
        {
          result = myEnumerator.Current;
        }
      }
      return result;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Adapts the search results' enumerator to DirectoryObject items, building each object when
    /// Current is read and wrapping directory calls in a DirectoryObject.StartDirectoryAccess
    /// scope.
    /// </summary>
    private class Enumerator : IEnumerator<DirectoryObject>
    {
      private FoundDirectoryObjects m_parent;
      private IEnumerator m_enumerator;
      private bool m_useOnlyCachedValues;
      private DirectoryObject m_current;
      private bool m_hasDisposed;

      /// <summary>
      /// Each read disposes the object built by the previous read and creates a new one from the
      /// current search result. A returned object therefore lasts only until Current is read again
      /// or the enumerator is disposed. If the current item is not a SearchResult, the read yields
      /// null.
      /// </summary>
      public DirectoryObject Current
      {
        get
        {
          DirectoryObject result = null;

          if (m_current != null) m_current.Dispose();

          using (StartDirectoryAccess("current"))
          {
            SearchResult tempResult = m_enumerator.Current as SearchResult;
            if (tempResult != null)
            {
              m_current = DirectoryObject.CreateInstance(m_parent.m_ds, tempResult, m_parent.m_loadedProperties, m_useOnlyCachedValues);
              result = m_current;
            }
          }
          return result;
        }
      }

      System.Object System.Collections.IEnumerator.Current
      {
        get
        {
          return Current;
        }
      }

      public Enumerator(FoundDirectoryObjects parent, bool useOnlyCachedValues)
      {
        m_parent = parent;
        m_enumerator = m_parent.m_results.GetEnumerator();
        m_useOnlyCachedValues = useOnlyCachedValues;
      }

      /// <summary>
      /// On an explicit Dispose, releases the last built object and the underlying search
      /// enumerator.
      /// </summary>
      protected virtual void Dispose(bool isDisposing)
      {
        if (!m_hasDisposed & isDisposing)
        {
          if (m_current != null)
            m_current.Dispose();
          IDisposable disposable = m_enumerator as IDisposable;
          if (disposable != null)
            disposable.Dispose();

        }
        m_hasDisposed = true;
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
      /// Advances the enumerator to the next item of the enumeration.
      /// </summary>
      /// <returns>True, if the enumerator was successfully advanced to the next element;
      /// False, if the enumerator has passed the end of the collection.</returns>
      public bool MoveNext()
      {
        bool result;

        using (StartDirectoryAccess("move next"))
        {
          result = m_enumerator.MoveNext();
        }
        return result;
      }

      public void Reset()
      {
        m_enumerator.Reset();
      }

      /// <summary>
      /// Labels the access scope with this enumerator's hash code and the operation, giving for
      /// example "Search (1234) [move next]".
      /// </summary>
      IDisposable StartDirectoryAccess(string cmd)
      {
        return DirectoryObject.StartDirectoryAccess(String.Format("Search ({0}) [{1}]", GetHashCode(), cmd));
      }
    }
  }
}
