/*
 * Defines the base for a connection to a directory server. It holds the server name and
 * credentials, tracks disposal, and declares the abstract connect, search and object-lookup
 * operations that each concrete service supplies. Subclasses read the stored credentials through
 * UserName and Password, call CheckDisposed to guard their work, and extend Dispose(bool) with
 * their own cleanup. Attribute and class schema lookups fall back to static methods on
 * AttributeType and ClassType unless a subclass overrides them. State is written by GetObjectData
 * and restored by the matching protected constructor, which use the same four keys.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
  [Serializable]
  public abstract class DirectoryService : IDisposable, ISerializable
  {
    private readonly string m_server;
    /// <summary>
    /// Left null by the server constructor; filled later through the protected setters or by
    /// deserialization.
    /// </summary>
    private string m_username;
    private string m_password;
    private bool m_hasDisposed;

    /// <summary>
    /// Configuration information for the directory service.
    /// </summary>
    public abstract Configuration Configuration { get; }
    
    public abstract DateTime CurrentTime { get; }
    
    public abstract ICollection<NamingContext> NamingContexts { get; }
    
    public abstract DirectorySchema Schema { get; }
    
    public abstract String ServerHostName { get; }

    protected internal DirectoryService(string server)
    {
      this.m_server = server;
    }

    /// <summary>
    /// Rebuilds the four fields from the keys that GetObjectData writes, so a key renamed on one
    /// side must be renamed on the other.
    /// </summary>
    protected DirectoryService(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException("info");
      m_hasDisposed = info.GetBoolean("DirectoryService::m_hasDisposed");
      m_server = info.GetString("DirectoryService::m_server");
      m_username = info.GetString("DirectoryService::m_username");
      m_password = info.GetString("DirectoryService::m_password");
    }

    public abstract void Connect();

    public abstract void Connect(string userName, string password);

    protected void CheckDisposed()
    {
      if (m_hasDisposed)
        throw new ObjectDisposedException(GetType().FullName);
    }

    /// <summary>
    /// The lock makes concurrent calls flip the flag only once. The base releases nothing itself,
    /// so overrides add their own cleanup.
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

    /// <summary>
    /// Passes false so that overrides can tell the call came from the finalizer and not from an
    /// explicit Dispose.
    /// </summary>
    ~DirectoryService()
    {
      Dispose(false);
    }

    public abstract IDirectoryObjectCollection Find(SearchFilter filter, params AttributeType[] propertiesToLoad);

    public abstract IDirectoryObjectCollection Find(SearchFilter filter, bool useOnlyCachedValues, params AttributeType[] propertiesToLoad);

    protected internal virtual AttributeType GetAttributeType(string name)
    {
      return AttributeType.Get(name);
    }

    protected internal virtual AttributeType GetAttributeType(Guid objectType)
    {
      return AttributeType.Get(objectType);
    }

    protected internal virtual ICollection<AttributeType> GetAttributeTypes()
    {
      return AttributeType.GetAttributes();
    }

    protected internal virtual ClassType GetClassType(string name)
    {
      return ClassType.Get(name);
    }

    protected internal virtual ICollection<ClassType> GetClassTypes()
    {
      return ClassType.GetClasses();
    }

    /// <summary>
    /// Unpacks the AdGuid into its GUID and domain name and hands off to the abstract overload, so
    /// subclasses implement only that one.
    /// </summary>
    public DirectoryObject GetDirectoryObject(AdGuid adGuid)
    {
      return GetDirectoryObject(adGuid.Guid, adGuid.DomainName);
    }

    public abstract DirectoryObject GetDirectoryObject(DistinguishedName dn);

    public abstract DirectoryObject GetDirectoryObject(Guid guid, string domain);

    public abstract DirectoryObject GetDirectoryObject(CanonicalName canonicalName);

    [Obsolete("Use SecurityIdentifier instead")]
    public abstract DirectoryObject GetDirectoryObject(Sid sid);

    public abstract DirectoryObject GetDirectoryObject(SecurityIdentifier sid);

    /// <summary>
    /// The LinkDemand limits direct callers to code that holds serialization-formatter permission.
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if (info == null)
        throw new ArgumentNullException("info");
      info.AddValue("DirectoryService::m_hasDisposed", m_hasDisposed);
      info.AddValue("DirectoryService::m_server", m_server);
      info.AddValue("DirectoryService::m_username", m_username);
      info.AddValue("DirectoryService::m_password", m_password);
    }

    public abstract Server GetServer(string hostname);

    /// <summary>
    /// Lets subclasses test for disposal without the exception that CheckDisposed throws.
    /// </summary>
    protected bool HasDisposed
    {
      get
      {
        return m_hasDisposed;
      }
    }

    protected internal string Password
    {
      get
      {
        return m_password;
      }
      set
      {
        m_password = value;
      }
    }

    public string Server
    {
      get
      {
        return m_server;
      }
    }

    public string UserName
    {
      get
      {
        return m_username;
      }
      protected set
      {
        m_username = value;
      }
    }
  }
}
