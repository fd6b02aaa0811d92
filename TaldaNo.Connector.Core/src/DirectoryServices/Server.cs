using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.DirectoryServices;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Represents an instance of an server that serving the Lightweight Directory Access Protocol Data Interchange Format (LDIF).
    /// The server basically being used to store multiple directory service elements in runtime environment.
    /// </summary>
    [Serializable]
    public class Server : ISerializable, IDisposable
    {
        #region Fields
        /// <summary>
        /// Well-frequency used distinguished name.
        /// </summary>
        private const string DN_ROOT_DSE = "RootDSE";

        /// <summary>
        /// Helper class to access storage manager class.
        /// </summary>
        protected DirectoryService m_ds;

        /// <summary>
        /// Instance of the directory server.
        /// </summary>
        protected string m_server = null;

        /// <summary>
        /// Fully qualified domain name of this instance of the server.
        /// </summary>
        protected string m_serverHostName = null;

        /// <summary>
        /// Instance of RootDSE lying in the server.
        /// </summary>
        private DirectoryObject m_rootDse = null;
        #endregion

        #region Properties

        /// <summary>
        /// Get the elements records how many changes have been made for each instance in the server.
        /// </summary>
        public virtual long HighestCommittedUsn
        {
            get
            {
                // Unboxing cast: the stored value must be a boxed long. Any other type throws
                // InvalidCastException, and a missing value (null) throws NullReferenceException.
                return (long)RootDse.Properties[AttributeType.HighestCommittedUSN];
            }
        }

        /// <summary>
        /// Get the instance of the local naming context.
        /// </summary>
        public virtual NamingContext LocalNamingContext
        {
            get
            {
                // Always throws in this base type; a type that knows its naming context must
                // override it.
                throw new NotSupportedException("Cannot get local naming context from unknown server.");
            }
        }

        /// <summary>
        /// Get the directory object of the RootDSE.
        /// </summary>
        internal DirectoryObject RootDse
        {
            get
            {
                if (this.m_rootDse == null)
                {
                    DirectoryEntry entry = DirectoryEntryHelper.GetDirectoryEntry(GetADsPath(this.m_server, DN_ROOT_DSE), m_ds.UserName, m_ds.Password, AuthenticationTypes.Secure);
                    m_rootDse = DirectoryObject.CreateInstance(this.m_ds, entry);
                }
                return this.m_rootDse;
            }
        }

        /// <summary>
        /// Get the host name of the server hosting this instance.
        /// </summary>
        public virtual string ServerHostName
        {
            get
            {
                // Cached after the first successful read. If the attribute is absent, the field
                // stays null and RootDSE is read again on every call.
                if (m_serverHostName == null)
                {
                    m_serverHostName = (string)this.RootDse.Properties[AttributeType.DnsHostName];
                }
                return m_serverHostName;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create an Server instance.
        /// </summary>
        /// <param name="ds">Reference to the DirectoryService object that manage directory object stored in the storage.</param>
        /// <param name="server">The Fully Qualified Domain Name (FQDN) of the server where the object exists. If this parameter is null, Server class will try to locate a servers on a default domain.</param>
        protected Server(DirectoryService ds, string server)
        {
            this.m_ds = ds;
            this.m_server = server;
        }

        /// <summary>
        /// Deserializes a Server instance, using the specified serialized data, and returns a Server instance.
        /// </summary>
        /// <param name="info">The serialized object data used to deserialize </param>
        /// <param name="context">A stream that carries the source and destination of a serialized stream</param>
        protected Server(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Retrieve data from the SerializationInfo
            this.m_ds = (DirectoryService)info.GetValue("DomainController::m_ds", typeof(DirectoryService));
            // These keys must match the ones written in GetObjectData. The RootDSE object and host
            // name are not stored, so they are rebuilt lazily on first use after deserialization.
            this.m_server = info.GetString("DomainController::m_server");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources. 
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and, optionally, managed resources.
        /// </summary>
        /// <param name="isDisposing">true to release both managed and unmanaged resources; false to releases only unmanaged resources.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            lock (this)
            {
                // The RootDSE object is managed, so it is released only on an explicit Dispose,
                // not from the finalizer. A second Dispose does nothing.
                if (!this.m_hasDisposed & isDisposing)
                {
                    if (this.m_rootDse != null)
                    {
                        this.m_rootDse.Dispose();
                    }
                }
                m_hasDisposed = true;
            }
        }
        ~Server()
        {
            // Passes false so the finalizer never touches other managed objects, which may already
            // be finalized.
            this.Dispose(false);
        }
        private bool m_hasDisposed = false;

        /// <summary>
        /// Return string represents the Active Directory Path to locate the directory object in storage manager.
        /// </summary>
        /// <param name="server">The Fully Qualified Domain Name (FQDN) of the server where the object exists. If this parameter is null, Server class will try to locate a servers on a default domain.</param>
        /// <param name="objectName">The name of the object to be located.</param>
        /// <returns>A string represents the active directory path.</returns>
        private static string GetADsPath(string server, string objectName)
        {
            string template = (server == null || server.Length <= 0) ? "LDAP://{1}" : "LDAP://{0}/{1}";
            // Only '/' is passed for escaping, since in an ADsPath it separates the server part
            // from the object name.
            char[] escapeChars = new char[] { '/' };
            string objectNameEscaped = DirectoryObject.EscapeDN(objectName, escapeChars);
            return string.Format(CultureInfo.InvariantCulture, template, server, objectNameEscaped);
        }

        /// <summary>
        /// Returns the Active Directory Path (ADsPath) to locate the specified directory object in this instance of the server.
        /// </summary>
        /// <param name="objectName">The Distinguished Name (DN) of the directory object to be located.</param>
        /// <returns>A string represents the Active Directory Path (ADsPath)</returns>
        internal string GetADsPath(string objectName)
        {
            // Uses the DNS host name reported by RootDSE rather than the constructor's server
            // value. Objects then bind to the same server that answered RootDSE, even when the
            // instance was created without a server. The first call triggers the RootDSE bind.
            return GetADsPath(this.ServerHostName, objectName);
        }

        /// <summary>
        /// Returns the instance of the directory object that located in this instance of the server.
        /// </summary>
        /// <param name="objectName">The Distinguished Name (DN) of the directory object to be located.</param>
        /// <returns>An instance of the DirectoryObject class whose Active Directory Path (ADsPath) identifies the directory object with specified distinguished name of this instance of the server.</returns>
        internal DirectoryObject GetDirectoryObject(string objectName)
        {
            string adsPath = this.GetADsPath(objectName);
            // No existence check here; public callers test IsExists themselves.
            return DirectoryObject.CreateInstance(m_ds, adsPath);
        }

        /// <summary>
        /// Returns the instance of the directory object that located in this instance of the server.
        /// </summary>
        /// <param name="canonicalName">The Canonical Name of the specifid directory object to be located.</param>
        /// <returns>The instance of the DirectoryObject that has specified canonical name. Otherwise, return null if the directory object does not exist in this domain controller.</returns>
        /// <exception cref="System.ArgumentNullException">Throw when the specified canonical name is null.</exception>
        /// <exception cref="TrinidadException">The specified canonical name cannot be represented to an valid distinguished name.</exception>
        public virtual DirectoryObject GetDirectoryObject(CanonicalName canonicalName)
        {
            if (canonicalName == null)
            {
                throw new ArgumentNullException("canonicalName");
            }

            DistinguishedName dn = null;
            try
            {
                // Get the distinguished name from specified canonical name of the directory object.
                dn = canonicalName.GetDistinguishedName(this.m_ds);
            }
            catch(TranslationException ex)
            {
                // Debug.WriteLine is compiled only in DEBUG builds, so in release a translation
                // failure is silent. It is reported to the caller as null, the same as a missing
                // object; other exception types still propagate.
                Debug.WriteLine("Cannot find ( CN : {0} ) : {1}", new object[] { canonicalName.ToString(), ex.Message });
            }

            if (dn == null)
            {
                return null;
            }
            // Get the instance of the directory object using distinguished name.
            return this.GetDirectoryObject(dn);
        }

        /// <summary>
        /// Returns the instance of the directory object that located in this instance of the server.
        /// </summary>
        /// <param name="dn">The instance of the distinguished name of the specifid directory object to be located.</param>
        /// <returns>The instance of the DirectoryObject that has specified distinguished name. Otherwise, return null if the directory object does not exist in this domain controller.</returns>
        /// <exception cref="System.ArgumentNullException">The specified distinguished name is null.</exception>
        public virtual DirectoryObject GetDirectoryObject(DistinguishedName dn)
        {
            if (dn == null)
            {
                throw new ArgumentNullException("dn");
            }
            DirectoryObject dirObject = this.GetDirectoryObject(dn.ToString());
            // Creating the object does not check that it exists. A missing object is reported as
            // null here instead of an exception.
            if (!dirObject.IsExists)
            {
                return null;
            }
            return dirObject;
        }

        /// <summary>
        /// Populates a SerializationInfo with the data needed to serialize this instance of the Server.
        /// </summary>
        /// <param name="info">The SerializationInfo to populate with data.</param>
        /// <param name="context">The destination.</param>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Save the directory service property.
            info.AddValue("DomainController::m_ds", this.m_ds, this.m_ds.GetType());
            // Save the server property.
            info.AddValue("DomainController::m_server", this.m_server);
        }

        #endregion
    }
}
