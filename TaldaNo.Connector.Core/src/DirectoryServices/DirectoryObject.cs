namespace TaldaNo.Connector.Core.DirectoryServices
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.DirectoryServices;
	using System.Globalization;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;
	using System.Security.AccessControl;
	using System.Security.Permissions;
	using System.Security.Principal;
	using System.Text;

    using TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory;
    using TaldaNo.Connector.Core.Properties;

    /// <summary>
	/// Represents a base class that supplies a common set of properties and methods
	/// to all directory objects in the directory.
	/// </summary>
	/// 
	/// <seealso cref="System.IDisposable"/>
	[Serializable]
	public class DirectoryObject : IDisposable, ISerializable
	{
		#region Internal Constants
#pragma warning disable 1591, 1592
		/// <summary>
		/// Enables to enforce a SID to be passed to the Serialization methods when
		/// a Trustee is manipulated.
		/// </summary>
		/// <seealso cref="System.Security.Principal.SecurityIdentifier"/>
		internal const bool IsEnforceSecurityIdentifier = false;
		/// <summary>
		/// Error code: ERROR_LOGON_FAILURE.
		/// </summary>
		/// <seealso cref="GetDirectoryEntry()"/>
		private const int ERROR_LOGON_FAILURE = unchecked((int) 0x8007052E);
		/// <summary>
		/// Error code: ERROR_NO_SUCH_DOMAIN.
		/// </summary>
		/// <seealso cref="GetDirectoryEntry()"/>
		private const int ERROR_NO_SUCH_DOMAIN = unchecked((int) 0x8007054b);
		/// <summary>
		/// Error code: ERROR_OBJECT_ALREADY_EXISTS.
		/// </summary>
		/// <seealso cref="Commit()"/>
		private const int ERROR_OBJECT_ALREADY_EXISTS = unchecked((int) 0x80071392);
		/// <summary>
		/// Error code: ERROR_DS_SERVER_DOWN.
		/// </summary>
		/// <seealso cref="GetDirectoryEntry()"/>
		private const int ERROR_DS_SERVER_DOWN = unchecked((int) 0x8007203A);
		/// <summary>
		/// Error code: ERROR_DS_UNAVAILABLE.
		/// </summary>
		/// <seealso cref="GetDirectoryEntry()"/>
		private const int ERROR_DS_UNAVAILABLE = unchecked((int) 0x8007200F);
		/// <summary>
		/// Error code: ERROR_DS_OPERATIONS_ERROR.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_OPERATIONS_ERROR = unchecked((int) 0x80072020);
		/// <summary>
		/// Error code: ERROR_DS_REFERRAL.
		/// </summary>
		/// <seealso cref="GetDirectoryEntry()"/>
		private const int ERROR_DS_REFERRAL = unchecked((int) 0x8007202b);
		/// <summary>
		/// Error code: ERROR_DS_NO_SUCH_OBJECT.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_NO_SUCH_OBJECT = unchecked((int) 0x80072030);
		/// <summary>
		/// Error code: ERROR_DS_CANT_ON_NON_LEAF.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_CANT_ON_NON_LEAF = unchecked((int) 0x80072015);
		/// <summary>
		/// Error code: ERROR_DS_CONSTRAINT_VIOLATION.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_CONSTRAINT_VIOLATION = unchecked((int) 0x8007202F);
		/// <summary>
		/// Error code: ERROR_DS_ADMIN_LIMIT_EXCEED.
		/// </summary>
		/// <seealso cref="DeleteTree()"/>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_ADMIN_LIMIT_EXCEED = unchecked((int) 0x80072024);
		/// <summary>
		/// Error code: ERROR_DS_UNWILLING_TO_PERFORM.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_UNWILLING_TO_PERFORM = unchecked((int) 0x80072035);
		/// <summary>
		/// Error code: ERROR_GEN_FAILURE.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_GEN_FAILURE = unchecked((int) 0x8007001F);
		/// <summary>
		/// Error code: ERROR_DS_INVALID_ATTRIBUTE_SYNTAX.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_INVALID_ATTRIBUTE_SYNTAX = unchecked((int) 0x8007200B);
		/// <summary>
		/// Error code: ERROR_DS_NO_ATTRIBUTE_OR_VALUE.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_NO_ATTRIBUTE_OR_VALUE = unchecked((int) 0x8007200A);
		/// <summary>
		/// Error code: ERROR_DS_INVALID_DN_SYNTAX.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_DS_INVALID_DN_SYNTAX = unchecked((int) 0x80072032);
		/// <summary>
		/// Error code: ERROR_PASSWORD_NOT_MEET_REQUIREMENT.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_PASSWORD_NOT_MEET_REQUIREMENT = unchecked((int) 0x800708C5);
		/// <summary>
		/// Error code: ERROR_LOCAL_ERROR.
		/// </summary>
		/// <seealso cref="GetDirectoryEntry()"/>
		private const int ERROR_LOCAL_ERROR = unchecked((int) 0x8007203B);
		/// <summary>
		/// Error code: ERROR_UNKNOWN_ERROR.
		/// </summary>
		/// <seealso cref="HandleComException(COMException,string)"/>
		private const int ERROR_UNKNOWN_ERROR = unchecked((int) 0x80005000);

#pragma warning restore 1591, 1592

		/// <summary>
		/// The list of attributes to be automatically retrieved when initializing a <see cref="DirectoryObject"/>'s <see cref="Properties"/>.
		/// </summary>
		/// 
		/// <seealso cref="Properties"/>.
		internal static readonly string[] PRELOADED_ATTRIBUTES = new string[]{AttributeType.DistinguishedName.AttributeName};
		#endregion

		#region Fields
		/// <summary>
		/// </summary>
		private DirectoryService m_ds = null;

		/// <summary>
		/// </summary>
		private string m_path = null;

		/// <summary>
		/// </summary>
		private PropertiesList m_properties = null;

		/// <summary>
		/// </summary>
		private ObjectSecurityImpl m_security = null;

		/// <summary>
		/// </summary>
		private DirectoryEntry m_de = null;

		/// <summary>
		/// </summary>
		private bool m_isClassTypeDefined = false;

		/// <summary>
		/// </summary>
		private ClassType m_classType = null;

		/// <summary>
		/// </summary>
		private DirectoryObject m_parent = null;

		/// <summary>
		/// </summary>
		private bool m_isParentChanged = false;

		/// <summary>
		/// </summary>
		private DistinguishedName m_dn = null;

		/// <summary>
		/// </summary>
		private NamingContext m_namingContext = null;

		/// <summary>
		/// </summary>
		private bool m_hasDisposed = false;
		#endregion

		#region Properties
#pragma warning disable 1591, 1592

		/// <summary>
		/// Specifies whether the exceptions will be thrown when attempting to access the object after disposal.
		/// </summary>
		/// 
		/// <remarks>
		/// Updating this value will affect all objects in system. Use with caution.
		/// </remarks>
		/// 
		/// <seealso cref="ObjectDisposedException"/>
		public static bool ThrowIfDirectoryObjectDisposed = false;

		/// <summary>
		/// </summary>
		public virtual CanonicalName CanonicalName
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				this.ThrowIfDisposed();
				return this.DN.CanonicalName;
			}
		}

		/// <summary>
		/// </summary>
		public virtual ClassType ClassType
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				this.ThrowIfDisposed();
				if (!m_isClassTypeDefined)
				{
					ClassType[] objectClasses = (ClassType[]) this.Properties[AttributeType.ObjectClass];
					if ( (objectClasses == null) || (objectClasses.Length <= 0) )
						throw new UnknownClassException();

					// objectClass lists the class chain from top to the most specific class, so
					// the last entry is taken; for top, person, organizationalPerson, user that is
					// user. The result is cached.
					m_classType = objectClasses[ objectClasses.Length - 1 ];
					m_isClassTypeDefined = true;
				}
				return m_classType;
			}
		}

		/// <summary>
		/// </summary>
		public DirectoryEntry DirectoryEntry
		{
			get
			{
				return this.InternalDirectoryEntry;
			}
		}

		/// <summary>
		/// </summary>
		public virtual DirectoryService DirectoryService
		{
			get
			{
				this.ThrowIfDisposed();
				return m_ds;
			}
			protected set
			{
				m_ds = value;
			}
		}

		/// <summary>
		/// </summary>
		public virtual DistinguishedName DN
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				this.ThrowIfDisposed();
				if (m_dn == null)
				{
					// Read lazily from distinguishedName. An empty value leaves m_dn null, so the
					// next call reads again. Commit resets it after a move.
					string val = this.Properties[AttributeType.DistinguishedName].ToString();
					if ( !String.IsNullOrEmpty(val) )
						m_dn = DistinguishedName.CreateInstance(val);
				}
				return m_dn;
			}
		}

		/// <summary>
		/// </summary>
		private DirectoryEntry InternalDirectoryEntry
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				if (m_de == null)
				{
					// Binds on first use. Subscribing to Disposed makes this object count as
					// disposed whenever the entry is disposed, by anyone.
					m_de = this.GetDirectoryEntry();
					if (m_de != null)
						m_de.Disposed += this.OnDisposeManagedResources;
				}
				return m_de;
			}
		}

		/// <summary>
		/// </summary>
		public virtual bool IsExists
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				this.ThrowIfDisposed();
				bool result = false;
				// Binds a separate entry just for the check and disposes it, leaving m_de
				// untouched. A missing object, a referral and an unwilling server all count as
				// absent. Other failures, such as a logon error or an unreachable server,
				// propagate.
				try
				{
					using(DirectoryEntry DE = GetDirectoryEntry())
					{
						result = (DE != null);
					}
				}
				catch(ObjectNotFoundException e)
				{
					object[] args1 = new object[] { m_path, e.Message };
					result = false;
				}
				catch(ReferralException e)
				{
					object[] args1 = new object[] { m_path, e.Message };
					result = false;
				}
				catch(UnwillingToPerformException e)
				{
					object[] args1 = new object[] { m_path, e.Message };
					result = false;
				}
				return result;
			}
		}

		/// <summary>
		/// </summary>
		public static int LdapPageSize
		{
			// Shared by every Find in the process; defaults to 500.
			get;
			set;
		} = 500;

		/// <summary>
		/// </summary>
		public virtual NamingContext NamingContext
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				this.ThrowIfDisposed();
				if (m_namingContext == null)
				{
					// Takes the first naming context whose domain equals the object's, ignoring
					// case. When none matches the result is null, and the search repeats on the
					// next call.
					foreach (NamingContext namingContext in this.DirectoryService.NamingContexts)
					{
						string ncDomain = DistinguishedName.Get(namingContext.NCName).Domain;
						if ( this.DN.Domain.Equals(ncDomain, StringComparison.OrdinalIgnoreCase) )
						{
							m_namingContext = namingContext;
							break;
						}
					}
				}

				return m_namingContext;
			}
		}

		/// <summary>
		/// </summary>
		public virtual object NativeObject
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				this.ThrowIfDisposed();
				return this.InternalDirectoryEntry.NativeObject;
			}
		}

		/// <summary>
		/// </summary>
		public virtual Guid ObjectGuid
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				this.ThrowIfDisposed();
				return this.InternalDirectoryEntry.Guid;
			}
		}

		/// <summary>
		/// </summary>
		public virtual ObjectSecurity ObjectSecurity
		{
			get
			{
				this.ThrowIfDisposed();
				return m_security;
			}
		}

		/// <summary>
		/// </summary>
		public virtual DirectoryObject Parent
		{
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			get
			{
				this.ThrowIfDisposed();
				// Built from the bound entry's parent and cached. Disposing this object disposes
				// it too.
				if (m_parent == null)
					m_parent = CreateInstance(m_ds, this.InternalDirectoryEntry.Parent);
				return m_parent;
			}
			[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
			set
			{
				this.ThrowIfDisposed();
				m_parent = value;
				// Only a real change raises the move flag. It stays clear when the parent on the
				// server exists and has the same path (see Equals). Once set, assigning the
				// original parent again doesn't clear it; only a Commit that moves the object
				// does.
				if (!m_isParentChanged)
				{
					using(DirectoryObject parent = CreateInstance(m_ds, this.InternalDirectoryEntry.Parent))
					{
						if ( !(parent.IsExists && parent.Equals(value)) )
							m_isParentChanged = true;
					}
				}
			}
		}

		/// <summary>
		/// </summary>
		protected string Password
		{
			get
			{
				return m_ds.Password;
			}
		}

		/// <summary>
		/// </summary>
		protected string Path
		{
			get
			{
				return m_path;
			}
			set
			{
				m_path = value;
			}
		}

		/// <summary>
		/// </summary>
		public virtual IDictionary<AttributeType, ValueCollection> Properties
		{
			get
			{
				this.ThrowIfDisposed();
				return m_properties;
			}
		}

		/// <summary>
		/// </summary>
		protected string UserName
		{
			get
			{
				return m_ds.UserName;
			}
		}
#pragma warning restore 1591, 1592
		#endregion

		/// <summary>
		/// Constructor to be used by inheritance.
		/// </summary>
		/// <param name="useOnlyCachedValues">Instructs the <see cref="Properties"/> to only use the cached values.</param>
		protected DirectoryObject(bool useOnlyCachedValues)
		{
			m_properties = new PropertiesList(this, useOnlyCachedValues);
			m_security = new ObjectSecurityImpl(this);
		}

		/// <summary>
		/// Constructor to be used by deserialization routine.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Streaming context.</param>
		protected DirectoryObject(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// Keys must match GetObjectData. The bound entry and naming context aren't stored, so
			// they are bound again from m_path on first use.
			m_ds = (DirectoryService) info.GetValue("DirectoryObject::m_ds", typeof(DirectoryService));
			m_path = info.GetString("DirectoryObject::m_path");
			m_properties = (DirectoryObject.PropertiesList) info.GetValue("DirectoryObject::m_properties", typeof(DirectoryObject.PropertiesList));
			m_security = (DirectoryObject.ObjectSecurityImpl) info.GetValue("DirectoryObject::m_security", typeof(DirectoryObject.ObjectSecurityImpl));
			m_hasDisposed = info.GetBoolean("DirectoryObject::m_hasDisposed");
			m_isClassTypeDefined = info.GetBoolean("DirectoryObject::m_isClassTypeDefined");
			// m_classType is present only when it was defined at serialization time.
			if (m_isClassTypeDefined)
				m_classType = (ClassType) info.GetValue("DirectoryObject::m_classType", typeof(ClassType));
			m_parent = (DirectoryObject) info.GetValue("DirectoryObject::m_parent", typeof(DirectoryObject));
			m_isParentChanged = info.GetBoolean("DirectoryObject::m_isParentChanged");
			m_dn = (DistinguishedName) info.GetValue("DirectoryObject::m_dn", typeof(DistinguishedName));
		}

		/// <summary>
		/// Returns a <see cref="Boolean"/> that indicates whether the specified object class can be created as child of current directory object.
		/// </summary>
		/// <param name="classType">The object class to be checked whether it's creatable.</param>
		/// 
		/// <returns>
		/// <b>true</b>, if the specified <paramref name="classType">class</paramref> can be created as child of current directory object; otherwise, <b>false</b>.
		/// </returns>
		public virtual bool CanCreateChild(params ClassType[] classType)
		{
			this.ThrowIfDisposed();
			// An empty argument list returns true. The top-class check runs once, before the first
			// class. The lists are read with GetValueWithoutCheck so IsValidKey doesn't call back
			// into CanRead or CanWrite.
			bool result = true;
			bool topClassChecked = false;
			PropertiesList properties = (PropertiesList) this.Properties;
			foreach (ClassType ct in classType)
			{
				if (!topClassChecked)
				{
					if (!DirectoryObject.CheckTopClass(properties))
					{
						result = false;
						break;
					}
					else
						topClassChecked = true;
				}

				// allowedChildClassesEffective reflects the caller's rights. A class the schema
				// allows but the caller may not create gives false.
				result = properties.GetValueWithoutCheck(AttributeType.AllowedChildClassesEffective).Contains(ct.Name);
				if (!result)
					break;
			}
			return result;
		}

		/// <summary>
		/// Returns a <see cref="Boolean"/> that indicates whether the specified read-access can be done on current directory object.
		/// </summary>
		/// <param name="attributeType">The attribute type to be checked whether it's readable.</param>
		/// 
		/// <returns>
		/// <b>true</b>, if the specified <paramref name="attributeType">attribute</paramref> can be read from the current directory object; otherwise, <b>false</b>.
		/// </returns>
		public virtual bool CanRead(params AttributeType[] attributeType)
		{
			this.ThrowIfDisposed();
			bool result = true;
			bool topClassChecked = false;
			PropertiesList properties = (PropertiesList) this.Properties;
			foreach (AttributeType attr in attributeType)
			{
				if (!topClassChecked)
				{
					if (!DirectoryObject.CheckTopClass(properties))
					{
						result = true;
						break;
					}
					else
						topClassChecked = true;
				}

				// allowedAttributes lists what the schema permits for the object's classes,
				// regardless of the caller's rights.
				result = properties.GetValueWithoutCheck(AttributeType.AllowedAttributes).Contains(attr.AttributeName);
				if (!result)
					break;
			}
			return result;
		}

		/// <summary>
		/// Returns a <see cref="Boolean"/> that indicates whether the specified write-access can be done on current directory object.
		/// </summary>
		/// <param name="attributeType">The attribute to be checked whether it's writable.</param>
		/// 
		/// <returns>
		/// <b>true</b>, if the specified <paramref name="attributeType">attribute</paramref> can be written in the current directory object; otherwise, <b>false</b>.
		/// </returns>
		public virtual bool CanWrite(params AttributeType[] attributeType)
		{
			this.ThrowIfDisposed();
			bool result = true;
			bool topClassChecked = false;
			PropertiesList properties = (PropertiesList) this.Properties;
			foreach (AttributeType attr in attributeType)
			{
				if (!topClassChecked)
				{
					if (!DirectoryObject.CheckTopClass(properties))
					{
						result = false;
						break;
					}
					else
						topClassChecked = true;
				}

				// allowedAttributesEffective lists only the attributes the caller may write.
				result = properties.GetValueWithoutCheck(AttributeType.AllowedAttributesEffective).Contains(attr.AttributeName);
				if (!result)
					break;
			}
			return result;
		}

		static private bool CheckTopClass(PropertiesList properties)
		{
			// This gates the Can... methods: without top in objectClass, CanCreateChild and
			// CanWrite return false.
			return properties.GetValueWithoutCheck(AttributeType.ObjectClass).Contains(ClassType.Top.Name);
		}

		/// <summary>
		/// Saves changes to current directory object on the directory server, or translates the pending updates made by it.
		/// </summary>
		/// 
		/// <exception cref="ObjectAlreadyExistException">The object to be moved/renamed already exists.</exception>
		/// <exception cref="ConstraintViolationException">Please verify the <see cref="ValueCollection"/> to see whether all required (must have) properties are populated and is valid.</exception>
		/// <exception cref="InvalidDataException">Please verify the <see cref="ValueCollection"/> to make sure the value are not <b>null</b> or <see cref="String.Empty"/>.</exception>
		/// <exception cref="ObjectNotFoundException">Please verify the validity of the object.</exception>
		/// <exception cref="ReferralException">Unable to communicate with the object in its directory.</exception>
		/// <exception cref="ServerNotOperationalException">Cannot communicate with the <see cref="DirectoryService">directory service</see>.</exception>
		/// <exception cref="UnwillingToPerformException">Please verify whether the object is of valid object class (for creation purpose).</exception>
		/// <exception cref="OperationsErrorException">Please verify the new <see cref="AttributeType.Rdn">relative-distinguished-name value</see> of the object is valid.</exception>
		/// <exception cref="UnauthorizedAccessException">The caller does not have access to the <see cref="System.DirectoryServices.SecurityMasks.Dacl">Dacl</see> of the object on server.</exception>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		public virtual void Commit()
		{
			this.ThrowIfDisposed();
			string newRdn = null;
			// Pending edits are first copied into the DirectoryEntry's property cache. Nothing
			// reaches the server until CommitChanges below.
			if (m_properties.DirtyAttributes.Count > 0)
			{
				foreach(AttributeType attrType in m_properties.DirtyAttributes)
				{
					// Other attributes are converted to their native type with Convert.ChangeType,
					// which goes through the collection's own To... conversions. An empty
					// collection clears the attribute instead.
					ValueCollection collection = this.Properties[attrType];
					// The naming attribute isn't written as an ordinary property. Its new value
					// becomes an RDN that Rename applies after the other changes are saved.
					// Example: for a class named by cn, the value Jo gives cn=Jo; the value is
					// escaped as in CreateChild, so Doe, Jo gives cn=Doe\, Jo. Reading
					// ClassType here needs objectClass and throws UnknownClassException without
					// it.
					if ( (attrType == AttributeType.Rdn) || (attrType == this.ClassType.RdnAttribute) )
					{
						newRdn = (string)collection;
						// An empty name is refused before anything is written to the entry.
						if (String.IsNullOrEmpty(newRdn))
							throw new InvalidDataException();

						newRdn = String.Format(CultureInfo.InvariantCulture, "{0}={1}", this.ClassType.RdnAttribute.AttributeName, EncodeDN(newRdn));
					}
					else if (collection.Count > 0)
						InternalDirectoryEntry.Properties[attrType.AttributeName].Value = Convert.ChangeType(collection, attrType.NativeType, CultureInfo.CurrentCulture);
					else
						InternalDirectoryEntry.Properties[attrType.AttributeName].Clear();
				}
			}

			using(IDisposable acc = StartDirectoryAccess(InternalDirectoryEntry.Path + " commit"))
			{
				try
				{
					// We need to set SecurityMasks.Dacl to remeber
					// that the DirectoryEntry.ObjectSecurity will include Dacl
					InternalDirectoryEntry.Options.SecurityMasks = SecurityMasks.Dacl;

					// Order matters: attributes are saved under the current name, then the object
					// is renamed, then it is moved. After a move the cached DN, path and
					// properties describe the old location. They are reset and reloaded lazily.
					InternalDirectoryEntry.CommitChanges();
					if (newRdn != null)
						InternalDirectoryEntry.Rename(newRdn);

					if (m_isParentChanged)
					{
						// The target is whatever was assigned through the Parent setter; its own
						// bound entry is used as the destination.
						InternalDirectoryEntry.MoveTo(this.Parent.InternalDirectoryEntry);
						InternalDirectoryEntry.CommitChanges();
						m_isParentChanged = false;
						m_dn = null;
						m_path = InternalDirectoryEntry.Path;
						m_properties.Reset();
					}

					// Force to refresh the object class loading
					// because it is changable through modification
					// of base class attribute.
					ClassType[] objectClasses = (ClassType[]) m_properties[AttributeType.ObjectClass];
					if ((objectClasses == null) || (objectClasses.Length <= 0))
						m_properties.Reset();
				}
				catch(COMException e)
				{
					// HandleComException throws a specific exception for known codes and returns
					// false for the rest, so the original COMException is rethrown.
					if (!HandleComException(e, m_path))
					{
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Creates a <see cref="DirectoryObject"/> and save it instantly.
		/// </summary>
		/// <param name="name">The object's common-name.</param>
		/// <param name="classType">The object's class type.</param>
		/// 
		/// <returns>A <see cref="DirectoryObject"/>.</returns>
		/// 
		/// <seealso cref="DirectoryObject.CreateInstance(DirectoryService,String)"/>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		public virtual DirectoryObject CreateChild(string name, ClassType classType)
		{
			this.ThrowIfDisposed();
			// The name is escaped before it becomes an RDN. Example: Doe, Jo under cn gives
			// cn=Doe\, Jo.
			string escCN = EncodeDN(name);
			string firstRDN = String.Format(CultureInfo.InvariantCulture, "{0}={1}", classType.RdnAttribute.AttributeName, escCN);

			// Children.Add only prepares the entry. It reaches the server when Commit is called on
			// the result.
			DirectoryEntry de = InternalDirectoryEntry.Children.Add(firstRDN, classType.Name);
			DirectoryObject result = CreateInstance(m_ds, de);

			// ClassType is set directly because the new entry has no objectClass to read until it
			// is saved.
			result.m_classType = classType;
			result.m_isClassTypeDefined = true;
			return result;
		}

		/// <summary>
		/// </summary>
		/// <param name="ds"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		protected internal static DirectoryObject CreateInstance(DirectoryService ds, string path)
		{
			return new DirectoryObject(false)
			{
				m_ds = ds,
				m_path = path
			};
		}

		/// <summary>
		/// Creates from a <see cref="SearchResult"/>.
		/// </summary>
		/// <param name="ds">The directory service where the object is located.</param>
		/// <param name="result">The search-result to be </param>
		/// <param name="loadedProperties">The properties in the <paramref name="result"/> to be loaded in the instance property.</param>
		/// <param name="useOnlyCachedValues">Whether the returning object should instruct to only use the cached values.</param>
		/// 
		/// <returns></returns>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		protected internal static DirectoryObject CreateInstance(DirectoryService ds, SearchResult result, string[] loadedProperties, bool useOnlyCachedValues)
		{
			// Only the loaded attributes are cached. With useOnlyCachedValues, reading any other
			// attribute throws.
			DirectoryObject imp = new DirectoryObject(useOnlyCachedValues)
			{
				m_ds = ds,
				m_path = result.Path
			};

			PropertiesList props = (PropertiesList)imp.Properties;
			foreach (string ad in loadedProperties)
			{
				AttributeType at = ds.GetAttributeType(ad);
				if (at != null)
				{
					// Attributes the service can't resolve are skipped. No values become null, one
					// value stays scalar, and several become an object[]. PropertyValueCollection
					// then flattens arrays, so a single byte[] is stored byte by byte.
					ResultPropertyValueCollection collection = result.Properties[ad];
					object val;

					// We do not use the System.DirectoryServices.ResultPropertyValueCollection
					// We will use our own ValueCollection
					if (collection.Count <= 0)
						val = null;
					else if (collection.Count == 1)
						val = collection[0];
					else
					{
						object[] vals = new object[collection.Count];
						collection.CopyTo(vals, 0);
						val = vals;
					}

					props.PrecacheValue(at, val);
				}
			}

			return imp;
		}

		/// <summary>
		/// </summary>
		/// <param name="ds"></param>
		/// <param name="de"></param>
		/// <returns></returns>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		protected internal static DirectoryObject CreateInstance(DirectoryService ds, DirectoryEntry de)
		{
			DirectoryObject result = new DirectoryObject(false)
			{
				m_ds = ds,
				m_path = de.Path,
				m_de = de
			};

			// The entry and this object are tied: disposing de disposes the new object, and
			// disposing the object disposes de.
			de.Disposed += result.OnDisposeManagedResources;
			return result;
		}

		/// <summary>
		/// Deletes current object on the directory server.
		/// </summary>
		/// 
		/// <exception cref="ReferralException">Unable to communicate with the object in its directory.</exception>
		/// <exception cref="ServerNotOperationalException">Cannot communicate with the <see cref="DirectoryService">directory service</see>.</exception>
		/// <exception cref="UnauthorizedAccessException">The caller does not have access to the <see cref="SecurityMasks.Dacl">Dacl</see> of the object on server.</exception>
		/// 
		/// <seealso cref="DeleteTree()"/>
		/// <seealso cref="Dispose()"/>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		public virtual void Delete()
		{
			this.ThrowIfDisposed();
			try
			{
				// Removal goes through the parent's children. Dispose runs only when Remove didn't
				// throw.
				InternalDirectoryEntry.Parent.Children.Remove(InternalDirectoryEntry);
				// if the deletion "appears" to be a success,
				// Dispose manually right away.
				this.Dispose();
			}
			catch(COMException e)
			{
				if (!HandleComException(e, m_path))
					throw;
			}
		}

		/// <summary>
		/// Deletes current object and its children (if any) recursively on the directory server.
		/// </summary>
		/// 
		/// <exception cref="ReferralException">Unable to communicate with the object in its directory.</exception>
		/// <exception cref="ServerNotOperationalException">Cannot communicate with the <see cref="DirectoryService">directory service</see>.</exception>
		/// <exception cref="UnauthorizedAccessException">The caller does not have access to the <see cref="SecurityMasks.Dacl">Dacl</see> of the object on server.</exception>
		/// 
		/// <seealso cref="Delete()"/>
		/// <seealso cref="Dispose()"/>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		public virtual void DeleteTree()
		{
			this.ThrowIfDisposed();
			DirectoryEntry de = this.InternalDirectoryEntry;
			bool repeat = false;
			do
			{
				try
				{
					de.DeleteTree();
					repeat = false;
				}
				catch(COMException e)
				{
					// The admin-limit error repeats the same DeleteTree call until it succeeds or
					// another error occurs; there is no retry cap.
					if (e.ErrorCode == ERROR_DS_ADMIN_LIMIT_EXCEED)
					{
						object[] args1 = new object[] { de.Path, e.Message };
						repeat = true;
					}
					else if (!HandleComException(e, m_path))
						throw;
				}
			} while(repeat);
			// Reached only after DeleteTree succeeded.
			this.Dispose();
		}

		/// <summary>
		/// Free unmanaged resources.
		/// </summary>
		/// <param name="isDisposing"><b>true</b> if managed resources otherwise <b>false</b>.</param>
		protected virtual void Dispose(bool isDisposing)
		{
			// When disposing m_de raises its Disposed event, the handler takes this same lock on
			// the same thread. Monitor locks are re-entrant, so it doesn't block.
			lock(this)
			{
				if (!m_hasDisposed & isDisposing)
				{
					// Without a bound entry the cleanup runs directly. Otherwise disposing m_de
					// raises Disposed, which runs the same cleanup in OnDisposeManagedResources.
					// m_hasDisposed is still false at that point, so the handler does its work.
					if (m_de == null)
						this.OnDisposeManagedResources(this, EventArgs.Empty);
					else
						m_de.Dispose();
				}
				// This is also set on the finalizer path, which leaves managed members alone.
				m_hasDisposed = true;
			}
		}

		/// <summary>
		/// Releases all resources used by <see cref="DirectoryObject"/>.
		/// </summary>
		public void Dispose()
		{
		    // Finalization is suppressed before cleanup, so it stays suppressed even if
		    // Dispose(true) throws.
		    GC.SuppressFinalize(this);
			Dispose(true);
		}

		internal static string EncodeDN(string dnComponentValue)
		{
			//
			// Escape characters as specified into DN according to RFC 2253
			//

			ArrayList specialChars = new ArrayList(new char[] { ',', '+', '"', '\\', '<', '>', '=', ';', '#' } );

			// Escapes a single RDN value. Each special character and any leading or trailing space
			// gets a backslash, and characters below 32 become a backslash plus two hex digits.
			// Example: " a,b" becomes "\ a\,b", and a tab becomes \09. Null gives an empty string.
			StringBuilder sb = new StringBuilder();
			if (dnComponentValue != null)
			{
				for (int i = 0; i < dnComponentValue.Length; i++)
				{
					char curChar = dnComponentValue[i];

					if ( specialChars.Contains(curChar) || (i == 0 && curChar == ' ') || ((i == dnComponentValue.Length - 1) && curChar == ' ') )
						sb.AppendFormat("\\{0}", curChar);
					else if (curChar < 32)
						sb.AppendFormat("\\{0:X2}", (int) curChar);
					else
						sb.Append(curChar);

				}// end of the FOR-statement
			}

			return sb.ToString();
		}

		/// <summary>
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Identity is the path string compared case-sensitively. Two objects for the same
			// entry reached through different path forms are not equal.
			bool result = false;
			DirectoryObject dirObj = obj as DirectoryObject;
			if ( (dirObj != null) && (dirObj.m_path == this.m_path) )
				result = true;

			return result;
		}

		internal static string EscapeDN(string val, params char[] specialChars)
		{
			// Backslash-escapes only the given characters. Example: with '/', CN=a/b becomes
			// CN=a\/b. Null gives an empty string.
			StringBuilder _builder = new StringBuilder();
			if (val != null)
			{
				ArrayList special = new ArrayList(specialChars);
				for(int i = 0; i < val.Length; i++)
				{
					if ( special.Contains(val[i]) )
						_builder.Append('\\');
					_builder.Append(val[i]);
				}
			}
			return _builder.ToString();
		}

		/// <summary>
		/// </summary>
		~DirectoryObject()
		{
			Dispose(false);
		}

		/// <summary>
		/// Searches all objects in the specified object, based on the given search criteria.
		/// </summary>
		/// <param name="scope">Specifies how deeply the search should go into the object.</param>
		/// <param name="filter">Specific search criteria.</param>
		/// <param name="propertiesToLoad">List of attributes to be retrieved from all found objects.</param>
		/// 
		/// <returns>
		/// An <see cref="IDirectoryObjectCollection"/> that stores all found objects in the given criteria.
		/// </returns>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		public virtual IDirectoryObjectCollection Find(System.DirectoryServices.SearchScope scope, SearchFilter filter, params AttributeType[] propertiesToLoad)
		{
			return Find(scope, filter, false, propertiesToLoad);
		}
		
		/// <summary>
		/// Searches all objects in the specified object, based on the given search criteria.
		/// </summary>
		/// <param name="scope">Specifies how deeply the search should go into the object.</param>
		/// <param name="filter">Specific search criteria.</param>
		/// <param name="useOnlyCachedValues">return only the properties that have been initialized, instead of all properties in the object.</param>
		/// <param name="propertiesToLoad">List of attributes to be retrieved from all found objects.</param>
		/// 
		/// <returns>
		/// An <see cref="IDirectoryObjectCollection"/> that stores all found objects in the given criteria.
		/// </returns>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		public virtual IDirectoryObjectCollection Find(System.DirectoryServices.SearchScope scope, SearchFilter filter, bool useOnlyCachedValues, params AttributeType[] propertiesToLoad)
		{
			// Null is rejected before the disposed check. An empty array still loads
			// distinguishedName.
			if (propertiesToLoad == null)
				throw new ArgumentNullException("propertiesToLoad");

			this.ThrowIfDisposed();

			SearchResultCollection collection;
			List<string> loadedPropertyList = new List<string>();

			// Automatically load preloaded attributes.
			//
			// We need to load the preloaded attributes manually so that we can make sure that
			// the AttributeType.DistinguishedName is included in the loaded properties
			loadedPropertyList.AddRange(DirectoryObject.PRELOADED_ATTRIBUTES);
			// Names are compared exactly. Each requested attribute is added once, and
			// distinguishedName, always loaded first, isn't repeated.
			foreach(AttributeType loadedProperty in propertiesToLoad)
			{
				if (!loadedPropertyList.Contains(loadedProperty.AttributeName))
					loadedPropertyList.Add(loadedProperty.AttributeName);
			}

			using (DirectorySearcher searcher = new DirectorySearcher(this.InternalDirectoryEntry))
			{
				// A non-zero page size makes the search paged, so results beyond the server's
				// per-query limit are still returned. LdapPageSize is static and applies to every
				// later search.
				searcher.PageSize = DirectoryObject.LdapPageSize;
				searcher.CacheResults = true;
				searcher.SearchScope = scope;
				// With no filter the searcher keeps its default of (objectClass=*).
				if (filter != null)
					searcher.Filter = filter.ToString();

				foreach(string propToLoad in loadedPropertyList)
				{
					searcher.PropertiesToLoad.Add(propToLoad);
				}

				object[] args1 = new object[] { scope.ToString(), searcher.SearchRoot.Path, searcher.Filter};

				collection = FindAll(searcher);
			}
			// The result collection outlives the disposed searcher. It is handed to
			// FoundDirectoryObjects together with the loaded attribute names.
			return new FoundDirectoryObjects(this.DirectoryService, collection, useOnlyCachedValues, loadedPropertyList.ToArray());
		}
#pragma warning restore 1591, 1592

		/// <summary>
		/// </summary>
		/// <param name="searcher"></param>
		/// <returns></returns>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		internal static SearchResultCollection FindAll(DirectorySearcher searcher)
		{
			SearchResultCollection collection = null;
			using (IDisposable acc = StartDirectoryAccess(searcher.SearchRoot.Path + " / " + searcher.Filter))
			{
				try
				{
					// A COMException either becomes a mapped exception or is rethrown, so a normal
					// return carries the searcher's result.
					collection = searcher.FindAll();
				}
				catch(COMException e)
				{
					if (!HandleComException(e, "SearchRoot: " + searcher.SearchRoot.Path))
						throw;
				}
			}
			return collection;
		}

		/// <summary>
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		protected virtual DirectoryEntry GetDirectoryEntry()
		{
			DirectoryEntry result = null;
			try
			{
				if (m_path.StartsWith("GC://", StringComparison.Ordinal))
				{
					string path = m_path.Substring("GC://".Length); // 5 is the GC:// notation length

					//
					// Check whether the path is already contains distinguished name
					// We can do this by checking the '=' notation
					//
					// Since RFC 2396 Resource Addressing allows '/' to be escaped, we need to decode them first :)
					//
					string[] paths = path.Split('/');
					if (!paths[0].Contains("="))
					{
						path = String.Join("/", paths, 1, paths.Length - 1);
					}//end of the IF-statemnet

					path = DirectoryObject.UnEscapeDN(path, '/');
					DistinguishedName dn = DistinguishedName.CreateInstance(path);	// validation check

					// This branch requires the directory service to be an ADForest; any other type
					// fails the cast with InvalidCastException.
					ADForest adForest = (ADForest) this.DirectoryService;
					string dc = null;
					try
					{
						dc = adForest.DomainNameMap[dn.Domain].DefaultDomainController;
						Server _dcServer = this.DirectoryService.GetServer(dc);
						m_path = _dcServer.GetADsPath(dn.ToString());
					}
					catch (ServerNotOperationalException e)
					{
					    object[] trace = {m_path, dn.Domain, e};
					}
				}//end of the IF-statement

				int index = -1;
				// Looks for <SID=, then <GUID=, then <WKGUID=; the first marker found wins.
				index = index >= 0 ? index : m_path.IndexOf("<SID=", StringComparison.Ordinal);
				index = index >= 0 ? index : m_path.IndexOf("<GUID=", StringComparison.Ordinal);
				index = index >= 0 ? index : m_path.IndexOf("<WKGUID=", StringComparison.Ordinal);
				if (index >= 0)
				{
					// Drop out from the S.DS.DirectoryEntry caching mechanism..
					using(DirectoryEntry de = DirectoryEntryHelper.GetDirectoryEntry(m_path, m_ds.UserName, m_ds.Password, AuthenticationTypes.Secure | AuthenticationTypes.ServerBind))
					{
						using(StartDirectoryAccess(this.m_parent + " resolving DN"))
						{
							de.RefreshCache(new string[]{"distinguishedName"});
							string dn = de.Properties["distinguishedName"].Value as string;

							// Escape the distinguish-name for all whacks in the value
							dn = DirectoryObject.EscapeDN(dn, '/');
							if (!String.IsNullOrEmpty(dn))
							{
								m_path = m_path.Substring(0, index) + dn;
							}
						}// end of the USING-statement to avoid being hanged
					}// end of the USING-statement to avoid mismatched entry from cache
				}//end of the INNER-IF-statement

				using(IDisposable acc = StartDirectoryAccess(m_path + " init"))
				{
					result = DirectoryEntryHelper.GetDirectoryEntry(m_path, m_ds.UserName, m_ds.Password, AuthenticationTypes.Secure | AuthenticationTypes.ServerBind);
					// Reading NativeObject forces the bind. A wrong path or wrong credentials
					// therefore fail here, inside the try, and go through HandleComException
					// instead of surfacing on first use.
					object native = result.NativeObject;
				}
			}
			catch(COMException e)
			{
				if (!HandleComException(e, m_path))
				{
					throw;
				}
			}
			return result;
		}

		/// <summary>
		/// Function that is used to get the hash code of the current object.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand ,UnmanagedCode=true)] 
		public override int GetHashCode()
		{
			// Hashes the path, as Equals compares it.
			return m_path == null ? 0 : m_path.GetHashCode();
		}

		/// <summary>
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");
			info.AddValue("DirectoryObject::m_ds", m_ds, m_ds.GetType());
			info.AddValue("DirectoryObject::m_path", m_path);
			info.AddValue("DirectoryObject::m_properties", m_properties, m_properties.GetType());
			info.AddValue("DirectoryObject::m_security", m_security, m_security.GetType());
			info.AddValue("DirectoryObject::m_hasDisposed", m_hasDisposed);
			info.AddValue("DirectoryObject::m_isClassTypeDefined", m_isClassTypeDefined);
			if (m_isClassTypeDefined)
				info.AddValue("DirectoryObject::m_classType", m_classType);
			info.AddValue("DirectoryObject::m_parent", m_parent, typeof( DirectoryObject ) );
			info.AddValue("DirectoryObject::m_isParentChanged", m_isParentChanged);
			info.AddValue("DirectoryObject::m_dn", m_dn, typeof( DistinguishedName ) );
		}

		/// <summary>
		/// </summary>
		/// <param name="exception"></param>
		/// <returns></returns>
		protected internal static bool HandleComException(COMException exception)
		{
			// Same mapping, with an empty path.
			return HandleComException(exception, String.Empty);
		}
		/// <summary>
		/// </summary>
		/// <param name="exception"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		protected internal static bool HandleComException(COMException exception, string path)
		{
			// This never returns true. A known code is turned into a specific exception that wraps
			// the COMException. Any other code returns false so the caller rethrows the original.
			// The admin-limit code also throws here, which is why DeleteTree tests for it before
			// calling.
			bool result = false;

			if (exception.ErrorCode == ERROR_LOGON_FAILURE)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new AuthenticationException(Resources.ERROR_LOGON_FAILURE, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_SERVER_DOWN)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new ServerNotOperationalException(Resources.ERROR_DS_SERVER_DOWN, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_UNAVAILABLE)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new ServerNotOperationalException(Resources.ERROR_DS_SERVER_UNAVAILABLE, exception);
			}
			else if (exception.ErrorCode == ERROR_NO_SUCH_DOMAIN)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new ServerNotOperationalException(Resources.ERROR_NO_SUCH_DOMAIN, exception);
			}
			else if (exception.ErrorCode == ERROR_LOCAL_ERROR)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new ServerNotOperationalException(Resources.ERROR_LOCAL_ERROR, exception);
			}
			else if (exception.ErrorCode == ERROR_OBJECT_ALREADY_EXISTS)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new ObjectAlreadyExistException(Resources.ERROR_OBJECT_ALREADY_EXISTS, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_REFERRAL)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new ReferralException(Resources.ERROR_DS_REFERRAL, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_NO_SUCH_OBJECT)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new ObjectNotFoundException(Resources.ERROR_DS_NO_SUCH_OBJECT, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_CANT_ON_NON_LEAF)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new NotAllowedOnNonLeafObjectException(Resources.ERROR_DS_CANT_ON_NON_LEAF, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_CONSTRAINT_VIOLATION)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new ConstraintViolationException(Resources.ERROR_DS_CONSTRAINT_VIOLATION, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_ADMIN_LIMIT_EXCEED)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new AdminLimitException(Resources.ERROR_DS_ADMIN_LIMIT_EXCEED, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_UNWILLING_TO_PERFORM)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new UnwillingToPerformException(Resources.ERROR_DS_UNWILLING_TO_PERFORM, exception);
			}
			else if (exception.ErrorCode == ERROR_GEN_FAILURE || exception.ErrorCode == ERROR_UNKNOWN_ERROR)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new GeneralFailureException(Resources.ERROR_GEN_FAILURE, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_INVALID_ATTRIBUTE_SYNTAX)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new InvalidAttributeSyntaxException(Resources.ERROR_DS_INVALID_ATTRIBUTE_SYNTAX, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_NO_ATTRIBUTE_OR_VALUE)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new RequestedAttributeNotExist(Resources.ERROR_DS_NO_ATTRIBUTE_OR_VALUE, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_OPERATIONS_ERROR)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new OperationsErrorException(Resources.ERROR_DS_OPERATIONS_ERROR, exception);
			}
			else if (exception.ErrorCode == ERROR_DS_INVALID_DN_SYNTAX)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new InvalidDNSyntaxException(Resources.ERROR_DS_INVALID_DN_SYNTAX, exception);
			}
			else if (exception.ErrorCode == ERROR_PASSWORD_NOT_MEET_REQUIREMENT)
			{
				object[] args1 = new object[] { path, exception.Message };
				throw new PasswordNotMeetPolicyRequirementException(Resources.ERROR_PASSWORD_NOT_MEET_REQUIREMENT, exception);
			}

			object[] args2 = new object[] { exception.ErrorCode };
			
			return result;
		}

		/// <summary>
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDisposeManagedResources(object sender, EventArgs e)
		{
			// This runs from Dispose or from the Disposed event of m_de, including when some other
			// owner disposes the entry; this object then counts as disposed too. The handler is
			// detached before m_de is dropped. The cached parent is disposed as well, including
			// one assigned through the Parent setter.
			lock(this)
			{
				if (!m_hasDisposed)
				{
					if (m_de != null)
					{
						m_de.Disposed -= this.OnDisposeManagedResources;
						m_de = null;
					}

					if (m_parent != null)
						m_parent.Dispose();

					if (m_properties != null)
					{
						m_properties.Clear();
						m_properties.Dispose();
					}
				}
				m_hasDisposed = true;
			}
		}

		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		internal static object RetrieveAttribute(DirectoryEntry de, AttributeType attributeType)
		{
			object obj = null;
			using(IDisposable acc = StartDirectoryAccess(de.Path + " @ " + attributeType.AttributeName))
			{
				try
				{
					if (attributeType.IsLargeData)
						obj = RetrieveLargeDataAttribute(de, attributeType);
					else if (!attributeType.IsComputedValue)
						obj = de.Properties[attributeType.AttributeName].Value;
					else
					{
						de.RefreshCache(new string[]{attributeType.AttributeName});
						obj = de.Properties[attributeType.AttributeName].Value;
					}
				}
				catch(COMException e)
				{
					if (!HandleComException(e, de.Path))
					{
						throw;
					}
				}
			}
			return obj;
		}

		[SecurityPermission(SecurityAction.LinkDemand ,UnmanagedCode=true)]
		private object RetrieveAttribute(AttributeType attributeType)
		{
			return DirectoryObject.RetrieveAttribute(this.InternalDirectoryEntry, attributeType);
		}

		/// <summary>
		/// </summary>
		/// <param name="de"></param>
		/// <param name="attributeType"></param>
		/// <returns></returns>
		/// 
		private static object RetrieveLargeDataAttribute(DirectoryEntry de, AttributeType attributeType)
		{
			// Reads a multi-valued attribute in ranged chunks of 1000 and returns every value as
			// one object[]. Each pass asks for "name;range=low-high". When the reply lacks that
			// exact key, the server has sent the last chunk under a different key. The next pass
			// then asks for "name;range=low-*", and the loop ends after it. Example with 2500
			// values: 0-999 and 1000-1999 return 1000 values each, 2000-2999 is answered under
			// another key, and 2000-* returns the last 500. An attribute with no values ends after
			// two passes with an empty array.
			string multiValueAttribute;
			List<object> result = new List<object>();

			DirectorySearcher searcher = new DirectorySearcher(de);
			searcher.Filter = "(objectClass=*)";

			// 1000 is assumed to be a reasonable number of values per request for a multi-valued attribute.
			// The servers in the network must have the default MaxValRange value
			const uint BUFFER_SIZE = 1000;

			uint lowRange = 0;
			uint highRange = (lowRange + (BUFFER_SIZE - 1));
			bool useAsterix = false;
			bool endOfValue = false;

			// Enumerate until we meet the end of value..
			//
			// http://msdn2.microsoft.com/en-us/library/ms677612.aspx
			do
			{
				if (useAsterix)
					multiValueAttribute = String.Format("{0};range={1}-*", attributeType.AttributeName, lowRange);
				else
					multiValueAttribute = String.Format("{0};range={1}-{2}", attributeType.AttributeName, lowRange, highRange);
				searcher.PropertiesToLoad.Clear();
				searcher.PropertiesToLoad.Add(multiValueAttribute);
				SearchResult one = searcher.FindOne();

				// Although MSDN did not mention it, the attribute index of 
				// a supported attribute in response will be changed to ";range=0-499"
				// if the supported attribute was queried with "*" (StartRange=-1 and EndRange=-1)
				if (one.Properties.Contains(multiValueAttribute))
				{
					foreach(object o in one.Properties[multiValueAttribute])
					{
						result.Add(o);
					}

					// Just to mark that it has passed the initial sequence.
					if (useAsterix)
						endOfValue = true;
				}
				else
				{
					// Just to mark that it has passed the initial sequence.
					if (useAsterix)
						endOfValue = true;

					// While useAsterix is set the window is no longer advanced, so the open-ended
					// request starts at the same lowRange as the pass that missed.
					useAsterix = true;
				}

				// increment the lowRange and highRange for subsequent retrieval..
				if (!useAsterix)
				{
					// Example: after 0-999 the next window is 1000-1999.
					lowRange = highRange + 1;
					highRange = lowRange + (BUFFER_SIZE - 1);
				}
			} while(!endOfValue);

			return result.ToArray();
		}

		/// <summary>
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		internal static IDisposable StartDirectoryAccess(string id)
		{
            // Callers must dispose the result, normally with using. Only Dispose lowers the record
            // count; the finalizer doesn't.
            return new DirectoryAccess(id);
		}

		/// <summary>
		/// Function to be called at the beginning of all methods that called by user
		/// Will throw ObjectDisposedException if user is attempting to access an object after its disposal.
		/// </summary>
		private void ThrowIfDisposed()
		{
			// The check is off by default. A disposed object then keeps working, and
			// InternalDirectoryEntry binds a new entry because cleanup set m_de to null.
			if (ThrowIfDirectoryObjectDisposed)
			{
				if (m_hasDisposed)
					throw new ObjectDisposedException("DirectoryObject");
			}
		}

		internal static string UnEscapeDN(string val, params char[] specialChars)
		{
			// This reverses EscapeDN. A backslash before a listed character is dropped, and any
			// other backslash is kept. A backslash at the very end has no next character; the
			// IndexOutOfRangeException is caught and the backslash kept. Example with '/': a\/b
			// becomes a/b, and a\,b is unchanged.
			StringBuilder buffer = new StringBuilder();
			if (val != null)
			{
				ArrayList special = new ArrayList(specialChars);
				for(int index = 0; index < val.Length; index++)
				{
					try
					{
						if (val[index] != '\\')
							buffer.Append(val[index]);
						else if ( !special.Contains(val[index + 1]) )
							buffer.Append(val[index]);
						else
						{
							buffer.Append(val[index + 1]);
							index ++;
						}
					}
					catch(IndexOutOfRangeException)
					{
						buffer.Append(val[index]);
					}
				}
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Represents a counted and timed access to the directory
		/// for a given identifier.
		/// </summary>
		/// <seealso cref="System.IDisposable"/>
		private class DirectoryAccess : IDisposable
		{
			/// <summary>
			/// </summary>
			private static Dictionary <string, DirectoryAccessRecord> m_gRecords = new Dictionary<string, DirectoryAccessRecord>();

			/// <summary>
			/// Stores the path to the object.
			/// </summary>
			private string m_id = null;

			/// <summary>
			/// </summary>
			private bool m_hasDisposed = false;
			
			/// <summary>
			/// </summary>
			/// <param name="id"></param>
			public DirectoryAccess(string id)
			{
				m_id = id;
				this.PrepareDirectoryAccess();
			}

			/// <summary>
			/// </summary>
			/// <param name="isDisposing"></param>
			protected virtual void Dispose(bool isDisposing)
			{
				if (!m_hasDisposed & isDisposing)
				{
					EndDirectoryAccess();
				}
				m_hasDisposed = true;
			}

			/// <summary>
			/// </summary>
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// </summary>
			private void EndDirectoryAccess()
			{
				lock(m_gRecords)
				{
					if (m_gRecords.ContainsKey(m_id))
					{
						object[] args1 = new object[] { m_id };
						DirectoryAccessRecord record = m_gRecords[ m_id ];

						TimeSpan elapsed = record.GetElapsedTime();

						record.Decrement();
						// The record is removed at zero, so the next access with this id starts a
						// fresh record and clock.
						if (record.Count <= 0)
							m_gRecords.Remove(m_id);
					}
				}
			}

			/// <summary>
			/// </summary>
			~DirectoryAccess()
			{
				this.Dispose(false);
			}

			/// <summary>
			/// </summary>
			private void PrepareDirectoryAccess()
			{
				// The table is static and shared by all threads, so every read and write happens
				// under its lock. All accesses with the same id share one record, whose count
				// rises for each open access.
				lock(m_gRecords)
				{
					// Prepare the record if not exists
					if (!m_gRecords.ContainsKey(m_id))
						m_gRecords.Add(m_id, new DirectoryAccessRecord(m_id));
					m_gRecords[ m_id ].Increment();
				}
			}

			/// <summary>
			/// Represents a record of the code block that explicitly 
			/// declared the directory access.
			/// </summary>
			private class DirectoryAccessRecord
			{
				/// <summary>
				/// </summary>
				private const double MAXIMUM_TOLERATED_TIMEOUT_SECONDS = 8.0;
				/// <summary>
				/// </summary>
				private long m_startTimeStamp = 0;
				/// <summary>
				/// </summary>
				private int m_count = 0;

				/// <summary>
				/// Stores the path to the object.
				/// </summary>
				private string m_objectPath = null;

				/// <summary>
				/// </summary>
				public int Count
				{
					get
					{
						return m_count;
					}
				}

				/// <summary>
				/// </summary>
				public long StartTimeStamp
				{
					get
					{
						return m_startTimeStamp;
					}
				}

				/// <summary>
				/// </summary>
				/// <param name="objectPath"></param>
				public DirectoryAccessRecord(string objectPath)
				{
					m_objectPath = objectPath;
					// The clock starts when the record is created, so elapsed time runs from the
					// first of the overlapping accesses with this id.
					m_startTimeStamp = DateTime.Now.Ticks;
				}

				/// <summary>
				/// </summary>
				public void Decrement()
				{
					TimeSpan timeout = this.GetElapsedTime();
					m_count --;
				}

				/// <summary>
				/// </summary>
				/// <returns></returns>
				public TimeSpan GetElapsedTime()
				{
					return TimeSpan.FromTicks( DateTime.Now.Ticks - m_startTimeStamp );
				}

				/// <summary>
				/// </summary>
				public void Increment()
				{
					m_count ++;
				}
			} // end of DirectoryAccessRecord class
		} // end of DirectoryAccess class			

		/// <summary>
		/// </summary>
		[Serializable]
		private class ObjectSecurityImpl : ObjectSecurity, ISerializable
		{
			/// <summary>
			/// The supported security masks by the module.
			/// </summary>
			private const SecurityMasks SUPPORTED_MASKS = SecurityMasks.Dacl;

			/// <summary>
			/// </summary>
			private DirectoryObject m_obj = null;

			/// <summary>
			/// </summary>
			private SecurityMasks m_securityMask;

			private ActiveDirectorySecurity ADSecurity
			{
				get
				{
					return m_obj.InternalDirectoryEntry.ObjectSecurity;
				}
			}

			/// <summary>
			/// </summary>
			/// <param name="obj"></param>
			public ObjectSecurityImpl(DirectoryObject obj)
			{
				m_obj = obj;
			}

			protected ObjectSecurityImpl(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
					throw new ArgumentNullException("info");
				m_obj = (DirectoryObject) info.GetValue("DirectoryObject::ObjectSecurityImpl::m_obj", typeof(DirectoryObject));
				m_securityMask = (SecurityMasks) info.GetValue("DirectoryObject::ObjectSecurityImpl::m_securityMask", typeof(SecurityMasks));
			}

			/// <summary>
			/// </summary>
			/// <returns></returns>
			public override ICollection<IAccessRule> GetAccessRules()
			{
				List<IAccessRule> result = new List<IAccessRule>();
				// Includes explicit and inherited rules, with trustees as SIDs. Rules of other
				// types are skipped.
				foreach(object o in m_obj.InternalDirectoryEntry.ObjectSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier)))
				{
					ActiveDirectoryAccessRule rule = o as ActiveDirectoryAccessRule;
					if (rule != null)
						result.Add( Ace.GetInstance(rule) );
				}
				return result;
			}

			/// <summary>
			/// </summary>
			/// <returns></returns>
			public override byte[] GetBinaryForm()
			{
				return this.ADSecurity.GetSecurityDescriptorBinaryForm();
			}

			/// <summary>
			/// </summary>
			/// <returns></returns>
			public override ICollection<IAccessRule> GetExplicitAccessRules()
			{
				List<IAccessRule> result = new List<IAccessRule>();
				// Explicit rules only; inherited ones are left out.
				foreach(object o in m_obj.InternalDirectoryEntry.ObjectSecurity.GetAccessRules(true, false, typeof(SecurityIdentifier)))
				{
					ActiveDirectoryAccessRule rule = o as ActiveDirectoryAccessRule;
					if (rule != null)
						result.Add( Ace.GetInstance(rule) );
				}
				return result;
			}

			/// <summary>
			/// </summary>
			/// <param name="scope"></param>
			/// <returns></returns>
			private static ActiveDirectorySecurityInheritance GetInheritanceFromScope(AccessScope scope)
			{
				// Scopes not listed, None included, fall back to inheritance None, which is this
				// object only.
				ActiveDirectorySecurityInheritance inheritance = ActiveDirectorySecurityInheritance.None;
				if (scope == AccessScope.ThisObjectOnly)
					inheritance = ActiveDirectorySecurityInheritance.None;
				else if (scope == AccessScope.SelfAndChildren)
					inheritance = ActiveDirectorySecurityInheritance.SelfAndChildren;
				else if (scope == AccessScope.All)
					inheritance = ActiveDirectorySecurityInheritance.All;
				else if (scope == AccessScope.Children)
					inheritance = ActiveDirectorySecurityInheritance.Children;
				else if (scope == AccessScope.ChildrenAndDescendents)
					inheritance = ActiveDirectorySecurityInheritance.Descendents;
				return inheritance;
			}

			/// <summary>
			/// </summary>
			[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
			public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
					throw new ArgumentNullException("info");
				info.AddValue("DirectoryObject::ObjectSecurityImpl::m_obj", m_obj, typeof(DirectoryObject));
				info.AddValue("DirectoryObject::ObjectSecurityImpl::m_securityMask", m_securityMask, typeof(SecurityMasks));
			}

			/// <summary>
			/// </summary>
			/// <returns></returns>
			public override SecurityIdentifier GetOwner()
			{
				return this.ADSecurity.GetOwner(typeof(SecurityIdentifier)) as SecurityIdentifier;
			}

			/// <summary>
			/// </summary>
			/// <param name="access"></param>
			/// <param name="objectType"></param>
			/// <returns></returns>
			private static ActiveDirectoryRights GetRights(Access access, Guid objectType)
			{
				ActiveDirectoryRights result = 0;
				// Full control overrides every other flag and maps to GenericAll. Without an
				// object type, read and write cover the whole object as GenericRead and
				// GenericWrite. With one, they become ReadProperty and WriteProperty on that
				// property or property set. Example: ReadProperty|Delete with Guid.Empty gives
				// GenericRead|Delete.
				if ( (access & Access.FullControl) == 0 )
				{
					if ( (access & Access.ReadProperty) != 0 )
						result |= (objectType == Guid.Empty ? ActiveDirectoryRights.GenericRead : ActiveDirectoryRights.ReadProperty);

					if ( (access & Access.WriteProperty) != 0 )
						result |= (objectType == Guid.Empty ? ActiveDirectoryRights.GenericWrite : ActiveDirectoryRights.WriteProperty);

					if ( (access & Access.ValidatedWrite) != 0 )
						result |= ActiveDirectoryRights.Self;

					if ( (access & Access.ModifyPermission) != 0 )
						result |= ActiveDirectoryRights.WriteDacl;

					// The password and send/receive flags all map to ExtendedRight; which extended
					// right is meant is carried by objectType.
					if ( (access & Access.ChangePassword) != 0 )
						result |= ActiveDirectoryRights.ExtendedRight;

					if ( (access & Access.ResetPassword) != 0 )
						result |= ActiveDirectoryRights.ExtendedRight;

					if ( (access & Access.ReceiveAs) != 0 )
						result |= ActiveDirectoryRights.ExtendedRight;

					if ( (access & Access.SendAs) != 0 )
						result |= ActiveDirectoryRights.ExtendedRight;

					if ( (access & Access.CreateChild) != 0 )
						result |= ActiveDirectoryRights.CreateChild;

					if ( (access & Access.Delete) != 0 )
						result |= ActiveDirectoryRights.Delete;

					if ( (access & Access.DeleteChild) != 0 )
						result |= ActiveDirectoryRights.DeleteChild;

					if ( (access & Access.DeleteTree) != 0 )
						result |= ActiveDirectoryRights.DeleteTree;
				}
				else
					result |= ActiveDirectoryRights.GenericAll;

				return result;
			}

			/// <summary>
			/// </summary>
			/// <param name="inheritance"></param>
			/// <returns></returns>
			private static AccessScope GetScopeFromInheritance(ActiveDirectorySecurityInheritance inheritance)
			{
				AccessScope result = AccessScope.None;

				bool includeThis = false;
				bool includeChildren = false;
				bool includeDesc = false;

				switch(inheritance)
				{
					case ActiveDirectorySecurityInheritance.None: { includeThis = true; break; }
					case ActiveDirectorySecurityInheritance.All: { includeThis = true; includeChildren = true; includeDesc = true; break; }
					case ActiveDirectorySecurityInheritance.Descendents: { includeChildren = true; includeDesc = true; break; }
					case ActiveDirectorySecurityInheritance.SelfAndChildren: { includeThis = true; includeChildren = true; break; }
					case ActiveDirectorySecurityInheritance.Children: { includeChildren = true; break; }
					default: break;
				}

				// Flags are combined per inheritance value. Example: All gives
				// ThisObjectOnly|Children|ChildrenAndDescendents, and Descendents gives
				// Children|ChildrenAndDescendents.
				result |= (includeThis ? AccessScope.ThisObjectOnly : AccessScope.None);
				result |= (includeChildren ? AccessScope.Children : AccessScope.None);
				result |= (includeDesc ? AccessScope.ChildrenAndDescendents : AccessScope.None);

				return result;
			}

			/// <summary>
			/// </summary>
			/// <param name="access"></param>
			/// <param name="objectType"></param>
			/// <param name="inheritedObjectType"></param>
			/// <param name="scope"></param>
			/// <param name="sid"></param>
			/// <returns></returns>
			protected override bool InternalAccessCheck(Access access, Guid objectType, Guid inheritedObjectType, AccessScope scope, SecurityIdentifier sid)
			{
				//
				// Special supported groups
				//
				bool result = false;
				AccessRight right = AccessRight.Get(DirectoryObject.ObjectSecurityImpl.GetRights(access, objectType), objectType, inheritedObjectType, scope);

				DirectoryObject trusteeObj = null;
				// Special SIDs are not looked up in the directory and are checked on their own.
				// Other trustees are expanded to their token groups.
				if (!SpecialGroup.IsSpecialSid(sid))
				{
					trusteeObj = m_obj.DirectoryService.GetDirectoryObject(sid);
				}

				// using accepts a null trusteeObj and then disposes nothing.
				using(trusteeObj)
				{
					SecurityIdentifier[] tokenGroups;
					if (trusteeObj == null)
						tokenGroups = new SecurityIdentifier[]{ sid };
					else
						tokenGroups = AuthzManager.GetTokenGroups(trusteeObj, m_obj);

					AccessQuery query = new AccessQuery().ForPrincipals(tokenGroups).OnObject(m_obj);
					result = query.SetAccessRight(right).IsAllowed();
				}

				return result;
			}

			/// <summary>
			/// </summary>
			/// <param name="access"></param>
			/// <param name="objectType"></param>
			/// <param name="inheritedObjectType"></param>
			/// <param name="scope"></param>
			/// <param name="sid"></param>
			protected override void InternalAddAccessRule(Access access, Guid objectType, Guid inheritedObjectType, AccessScope scope, SecurityIdentifier sid)
			{
				ActiveDirectoryRights rights = DirectoryObject.ObjectSecurityImpl.GetRights(access, objectType);
				ActiveDirectorySecurityInheritance inheritance = DirectoryObject.ObjectSecurityImpl.GetInheritanceFromScope(scope);
				// Only Allow rules are added. The change stays in the entry's security descriptor
				// until Commit, which sets SecurityMasks.Dacl before saving.
				ActiveDirectoryAccessRule adsAccessRule = new ActiveDirectoryAccessRule(sid, rights, AccessControlType.Allow, objectType, inheritance, inheritedObjectType);
				m_obj.InternalDirectoryEntry.ObjectSecurity.AddAccessRule(adsAccessRule);
			}

			/// <summary>
			/// </summary>
			/// <param name="access"></param>
			/// <param name="accessType"></param>
			/// <param name="objectType"></param>
			/// <param name="inheritedObjectType"></param>
			/// <param name="scope"></param>
			/// <param name="sid"></param>
			protected override void InternalRemoveAccessRule(Access access, AccessType accessType, Guid objectType, Guid inheritedObjectType, AccessScope scope, SecurityIdentifier sid)
			{
				ActiveDirectorySecurity secObj = m_obj.InternalDirectoryEntry.ObjectSecurity;
				List<ActiveDirectoryAccessRule> matchRules = new List<ActiveDirectoryAccessRule>();

				foreach(ActiveDirectoryAccessRule rule in secObj.GetAccessRules(true, false, typeof(SecurityIdentifier)))
				{
					IAccessRule iRule = Ace.GetInstance(rule);

					Guid targetObjType;
					// A rule's target is its attribute GUID when set, otherwise its child-class
					// GUID, otherwise Guid.Empty. Only rules that match on all six fields are
					// removed.
					if (iRule.Attribute == null || iRule.Attribute.SchemaGuid == Guid.Empty)
					{
						targetObjType = (iRule.ChildClass == null || iRule.ChildClass.SchemaGuid == Guid.Empty ? Guid.Empty : iRule.ChildClass.SchemaGuid);
					}
					else
						targetObjType = iRule.Attribute.SchemaGuid;

					if ( iRule.Access == access 
						&& iRule.AccessType == accessType 
						&& targetObjType == objectType
						&& iRule.ApplyToClass.SchemaGuid == inheritedObjectType 
						&& iRule.Scope == scope
						&& iRule.Trustee == sid)
					{
						matchRules.Add(rule);
					}
				}

				// Each match is removed exactly with RemoveAccessRuleSpecific, leaving other rules
				// for the same trustee.
				foreach(ActiveDirectoryAccessRule rule in matchRules)
				{
					secObj.RemoveAccessRuleSpecific(rule);
				}
			}

			/// <summary>
			/// </summary>
			/// <param name="binaryForm"></param>
			/// <param name="includeSections"></param>
			public override void SetBinaryForm(byte[] binaryForm, AccessControlSections includeSections)
			{
				this.ADSecurity.SetSecurityDescriptorBinaryForm(binaryForm, includeSections);
			}

			/// <summary>
			/// </summary>
			/// <param name="masks"></param>
			private void SetSecurityMasks( SecurityMasks masks )
			{
				// Masks accumulate across calls, and the stored value is read back from the entry
				// afterwards.
				m_obj.InternalDirectoryEntry.Options.SecurityMasks = m_securityMask | masks;
				m_securityMask = m_obj.InternalDirectoryEntry.Options.SecurityMasks;
			}
		}

		/// <summary>
		/// </summary>
		[Serializable]
		private class PropertiesList : LateBindingDictionary<AttributeType, ValueCollection>
		{
			/// <summary>
			/// </summary>
			private bool m_skipCheck = false;

			/// <summary>
			/// </summary>
			private DirectoryObject m_obj = null;

			/// <summary>
			/// </summary>
			private Dictionary<AttributeType, ValueCollection> m_cachedValues = new Dictionary<AttributeType, ValueCollection>();

			/// <summary>
			/// </summary>
			private List<AttributeType> m_dirtyAttributes = new List<AttributeType>();

			/// <summary>
			/// </summary>
			private bool m_useOnlyCachedValues = false;

			/// <summary>
			/// </summary>
			public IList<AttributeType> DirtyAttributes
			{
				get
				{
					// This is a read-only view over the live list. It shows changes made later and
					// can't be changed through it.
					return m_dirtyAttributes.AsReadOnly();
				}
			}

			/// <summary>
			/// </summary>
			/// <param name="obj"></param>
			/// <param name="useOnlyCachedValues"></param>
			public PropertiesList(DirectoryObject obj, bool useOnlyCachedValues)
			{
				m_obj = obj;
				m_useOnlyCachedValues = useOnlyCachedValues;
			}

			protected PropertiesList(SerializationInfo info, StreamingContext context) : base(info, context)
			{
				if (info == null)
					throw new ArgumentNullException("info");

				m_skipCheck = info.GetBoolean("DirectoryObject::PropertiesList::m_skipCheck");
				m_obj = (DirectoryObject) info.GetValue("DirectoryObject::PropertiesList::m_obj", typeof(DirectoryObject));
				m_cachedValues = (Dictionary<AttributeType, ValueCollection>) info.GetValue("DirectoryObject::PropertiesList::m_cachedValues", typeof(Dictionary<AttributeType, ValueCollection>));
			}

			/// <summary>
			/// </summary>
			public override void Clear()
			{
				// Discards cached values and pending changes alike.
				m_cachedValues.Clear();
				m_dirtyAttributes.Clear();
			}

			/// <summary>
			/// </summary>
			/// <returns></returns>
			protected override IEnumerator GetKeysEnumerator()
			{
				// The keys are all attribute types the directory service knows, not only those
				// cached or set on this object.
				return m_obj.m_ds.GetAttributeTypes().GetEnumerator();
			}

			/// <summary>
			/// </summary>
			[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
					throw new ArgumentNullException("info");
				info.AddValue("DirectoryObject::PropertiesList::m_skipCheck", m_skipCheck);
				info.AddValue("DirectoryObject::PropertiesList::m_obj", m_obj, m_obj.GetType());
				info.AddValue("DirectoryObject::PropertiesList::m_cachedValues", m_cachedValues, m_cachedValues.GetType());
				base.GetObjectData (info, context);
			}

			/// <summary>
			/// </summary>
			/// <param name="key"></param>
			/// <param name="value"></param>
			/// <returns></returns>
			protected override bool GetValue(AttributeType key, out ValueCollection value)
			{
				bool result = false;
				// On a cache miss, objects created with useOnlyCachedValues never go to the server
				// and throw for any attribute the search didn't load. Otherwise the attribute is
				// fetched. A null result is cached as an empty collection when the key is valid,
				// so it isn't fetched again. When the key is not valid nothing is cached and the
				// lookup fails.
				if (!m_cachedValues.ContainsKey(key))
				{
					if (m_useOnlyCachedValues)
					{
						throw new Exception(SafeFormat.Format("Key {0} was not specified in search", new object[] { key }));
					}

					object val = m_obj.RetrieveAttribute(key);
					if (val != null || IsValidKey(key))
					{
						value = new PropertyValueCollection(this, key, val);
						m_cachedValues.Add(key, value);
						result = true;
					}
					else
					{
						value = null;
					}// end of the IF-statement
				}
				else
				{
					value = m_cachedValues[ key ];
					result = true;
				}// end of the IF-statement
				return result;
			}

			/// <summary>
			/// </summary>
			/// <param name="key"></param>
			/// <returns></returns>
			public ValueCollection GetValueWithoutCheck(AttributeType key)
			{
				ValueCollection result;
				// The flag is set around the lookup so IsValidKey accepts the key without calling
				// CanRead or CanWrite. The finally restores it even when retrieval throws.
				m_skipCheck = true;
				try
				{
					if (!this.TryGetValue(key, out result))
						result = null;
				}
				finally
				{
					m_skipCheck = false;
				}
				return result;
			}

			/// <summary>
			/// </summary>
			/// <param name="key"></param>
			/// <returns></returns>
			protected override bool IsValidKey(AttributeType key)
			{
				// m_skipCheck is tested first. CanRead and CanWrite read objectClass and the
				// allowed-attribute lists through GetValueWithoutCheck, and without the flag those
				// lookups could call CanRead and CanWrite again.
				return m_skipCheck || m_cachedValues.ContainsKey(key) || (m_obj.CanRead(key) || m_obj.CanWrite(key));
			}

			/// <summary>
			/// Mainly used during initialization by the module
			/// </summary>
			/// <param name="key"></param>
			/// <param name="value"></param>
			public void PrecacheValue(AttributeType key, object value)
			{
				PropertyValueCollection col = new PropertyValueCollection(this, key, value);
				// The first value cached for a key wins; later calls for the same key are ignored.
				if ( !m_cachedValues.ContainsKey(key) )
					m_cachedValues.Add(key, col);
			}

			/// <summary>
			/// </summary>
			public override void Reset()
			{
				m_skipCheck = false;
				// Drops the cached values so the next read of each attribute goes to the server
				// again.
				m_cachedValues.Clear();
				base.Reset ();
			}

			/// <summary>
			/// Provides a storage for workin copy of the directory object's attributes.
			/// </summary>
			/// <seealso cref="ValueCollection"/>
			[Serializable]
			private class PropertyValueCollection : ValueCollection, ISerializable
			{
				/// <summary>
				/// </summary>
				private PropertiesList m_parent = null;

				private AttributeType m_attribute = null;

				/// <summary>
				/// Retrieves the number of values in the current <see cref="PropertyValueCollection"/>.
				/// </summary>
				public override int Count
				{
					get
					{
						// SID and GUID content may be held either as one byte[] entry (from
						// GetNativeValues) or byte by byte (from the constructor), so any
						// non-empty content counts as one value. Example: a GUID kept as 16 byte
						// entries reports Count 1.
						if ((m_attribute.ValueType == typeof(SecurityIdentifier)) || (m_attribute.ValueType == typeof(Sid)) || (m_attribute.ValueType == typeof(Guid)))
						{
							if (m_values.Count <= 0)
								return 0;
							return 1;
						}
						else
							return m_values.Count;
					}
				}

				/// <summary>
				/// 
				/// </summary>
				public override bool IsReadOnly
				{
					get
					{
						return true;
					}
				}

				/// <summary>
				/// 
				/// </summary>
				[Obsolete("Use implicit cast instead.", false)]
				public override object Value
				{
					get
					{
						// Microsoft did not document the value if
						// we retrieve properties in the forwarded-to class.
						//
						// For example: to retrieve "samAccountName" and 
						// "primaryGroupToken" on User object class,
						// the Microsoft implementation would
						// throw a null-value exception because
						// the ValueCollection in the KeyValuePair,
						// KVP[ "primaryGroupToken" ], will return null.

						if (m_values.Count <= 0)
							return null;
						else if (m_values.Count == 1)
							return m_values[0];
						else
							return m_values.ToArray();
					}
					set
					{
						this.Set(value);
					}
				}
			
				/// <summary>
				/// </summary>
				private List<object> m_values = new List<object>();

				/// <summary>
				/// </summary>
				/// <param name="parent"></param>
				/// <param name="attribute"></param>
				/// <param name="value"></param>
				public PropertyValueCollection(PropertiesList parent, AttributeType attribute, object value)
				{
					m_parent = parent;
					m_attribute = attribute;
					// Any array is flattened into separate values, byte[] included. A single
					// binary value read from the server, such as a 16-byte GUID, is therefore held
					// as 16 byte entries. Count, ToByteArray and ToByteArrayArray rely on this
					// layout.
					Array values = value as Array;
						
					if (values != null)
					{
						foreach(object item in values)
						{
							// Internally, we do not call Add(object)
							m_values.Add(item);
						}
					}
					else if (value != null)
						m_values.Add(value);
				}

				/// <summary>
				/// </summary>
				/// <param name="info"></param>
				/// <param name="context"></param>
				protected PropertyValueCollection(SerializationInfo info, StreamingContext context)
				{
					if (info == null)
						throw new ArgumentNullException("info");
					m_parent = (PropertiesList) info.GetValue("DirectoryObject::PropertiesList::PropertyValueCollection::m_parent", typeof(PropertiesList));
					m_attribute = (AttributeType) info.GetValue("DirectoryObject::PropertiesList::PropertyValueCollection::m_attribute", typeof(AttributeType));
					m_values = (List<object>) info.GetValue("DirectoryObject::PropertiesList::PropertyValueCollection::m_values", typeof(List<object>));
				}

				/// <summary>
				/// 
				/// </summary>
				/// <param name="item"></param>
				public override void Add(object item)
				{
					if (item != null)
					{
						foreach(object y in this.GetNativeValues(item))
						{
							m_values.Add( y );
							// The attribute is added to the dirty list once per value, so
							// DirtyAttributes can hold duplicates. Commit then writes the same
							// attribute again with the same final value.
							m_parent.m_dirtyAttributes.Add(m_attribute);
						}
					}
				}

				/// <summary>
				/// 
				/// </summary>
				public override void Clear()
				{
					if (m_values.Count > 0)
					{
						m_values.Clear();
						// Clearing an already empty collection doesn't mark the attribute dirty.
						m_parent.m_dirtyAttributes.Add( m_attribute );
					}
				}

				/// <summary>
				/// </summary>
				/// <param name="item"></param>
				/// <returns></returns>
				public override bool Contains(object item)
				{
					bool result = false;
					if (item != null)
					{
						Array values = (Array) this.ToType(item.GetType().MakeArrayType(), CultureInfo.CurrentCulture);

						if (values != null)
						{
							foreach(object val in values)
							{
								if (!(val is Array))
								{
									result = item == val || item.Equals(val);
								}
								else
								{
									// special/manual check for multi-valued object
									Array _this  = (Array) val;
									Array _value = (Array) item;
									if (_this.Length == _value.Length)
									{
										result = true;
										for(int index = 0; index < _this.Length; index++)
										{
											if ( !_this.GetValue(index).Equals(_value.GetValue(index)) )
											{
												result = false;
												break;
											}
										}// end of the FOR-statement
									}// end of the IF-statement
								}// end of the IF-statement

								if (result)
									break;
							}
						}
					}
					else
						result = false;

					return result;
				}

				/// <summary>
				/// </summary>
				/// <param name="obj"></param>
				/// <returns></returns>
				public override bool Equals(object obj)
				{
					// This is an order-insensitive comparison that counts repeats. Each value here
					// must remove a distinct match from a copy of the other list. Example: {a,b,a}
					// equals {a,a,b}, but {a,b} does not equal {a,a}.
					bool result = false;
					PropertyValueCollection another = obj as PropertyValueCollection;
					result = (another != null);
					result = result && (m_values.Count == another.m_values.Count);

					if (result)
					{
						List<object> values = new List<object>( another.m_values );

						foreach(object item in m_values)
						{
							result = values.Remove(item);
							if (!result)
								break;
						}
					}
					return result;
				}

				/// <summary>
				/// </summary>
				/// <returns></returns>
				public override IEnumerator<object> GetEnumerator()
				{
					return this.m_values.GetEnumerator();
				}

				/// <summary>
				/// </summary>
				/// <param name="value"></param>
				/// <exception cref="System.InvalidOperationException">Operation in unable to be completed because 'this.m_attribute' is computed-value attribute.</exception>
				private object[] GetNativeValues(object value)
				{
					List<object> result = new List<object>();
					System.Collections.IEnumerable values = value as System.Collections.IEnumerable;

					// Computed attributes are refused before the value is looked at, so Set(null)
					// also throws for them.
					if (m_attribute.IsComputedValue)
						throw new InvalidOperationException(String.Format("Computed attributed {0} cannot be set.", m_attribute.AttributeName));

					// A null value yields an empty array, so Set(null) empties the collection and
					// marks the attribute dirty when it held values.
					if (value != null)
					{
						// Schema types and DNs are stored by their string form. SID and GUID
						// values become strings when the attribute's native type is string or
						// string[], and bytes otherwise.
						if (value is AttributeType)
							result.Add( ((AttributeType)value).AttributeName );
						else if (value is ClassType)
							result.Add( ((ClassType)value).Name );
						else if (value is DistinguishedName)
							result.Add ( ((DistinguishedName)value).ToString() );
						else if (value is Sid)
						{
							Sid sidValue = (Sid) value;
							if (m_attribute.NativeType == typeof(string) || m_attribute.NativeType == typeof(string[]))
								result.Add( sidValue.ToString() );
							else
								result.Add( (byte[]) sidValue );
						}
						else if (value is SecurityIdentifier)
						{
							SecurityIdentifier sidValue = (SecurityIdentifier) value;
							if (m_attribute.NativeType == typeof(string) || m_attribute.NativeType == typeof(string[]))
								result.Add( sidValue.ToString() );
							else
							{
								byte[] sid = new byte[sidValue.BinaryLength];
								sidValue.GetBinaryForm(sid, 0);
								result.Add( sid );
							}// end of the IF-statement
						}
						else if (value is Guid)
						{
							Guid guidValue = (Guid) value;
							if (m_attribute.NativeType == typeof(string) || m_attribute.NativeType == typeof(string[]))
								result.Add( guidValue.ToString() );
							else
								result.Add( guidValue.ToByteArray() );
						}
						else if (!(value is IConvertible))
						{
							// the attribute value is Array value
							if (values != null)
							{
								// Only values that are not IConvertible reach this branch, so a
								// string is always stored whole and never split into chars. byte[]
								// and other arrays are flattened recursively. Example: Set(new
								// byte[]{1,2,3}) stores three byte entries, and
								// Set(new[]{"a","b"}) stores two strings.
								foreach(object x in values)
								{
									Array.ForEach<object>(GetNativeValues(x), delegate(object v) { result.Add(v); });
								}
							}
							else
								throw new InvalidOperationException( String.Format("Unknown attribute value type: '{0}'", m_attribute.ValueType.Name) );
						}
						else
							result.Add( value );
					}// end of the IF-statement
					return result.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="info"></param>
				/// <param name="context"></param>
				[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
				public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
				{
					if (info == null)
						throw new ArgumentNullException("info");
					info.AddValue("DirectoryObject::PropertiesList::PropertyValueCollection::m_parent", m_parent, m_parent.GetType());
					info.AddValue("DirectoryObject::PropertiesList::PropertyValueCollection::m_attribute", m_attribute, m_attribute.GetType());
					info.AddValue("DirectoryObject::PropertiesList::PropertyValueCollection::m_values", m_values, m_values.GetType());
				}

				public override TypeCode GetTypeCode()
				{
					TypeCode result;
					Type type = this.GetValueElementType();
					// The type code comes from the attribute's declared element type, not from the
					// stored values. A string[] attribute reports String, and unlisted types
					// report Object.
					if (type == typeof(bool))
						result = TypeCode.Boolean;
					else if (type == typeof(byte))
						result = TypeCode.Byte;
					else if (type == typeof(sbyte))
						result = TypeCode.SByte;
					else if (type == typeof(char))
						result = TypeCode.Char;
					else if (type == typeof(DateTime))
						result = TypeCode.DateTime;
					else if (type == typeof(decimal))
						result = TypeCode.Decimal;
					else if (type == typeof(float))
						result = TypeCode.Single;
					else if (type == typeof(double))
						result = TypeCode.Double;
					else if (type == typeof(short))
						result = TypeCode.Int16;
					else if (type == typeof(int))
						result = TypeCode.Int32;
					else if (type == typeof(long))
						result = TypeCode.Int64;
					else if (type == typeof(ushort))
						result = TypeCode.UInt16;
					else if (type == typeof(uint))
						result = TypeCode.UInt32;
					else if (type == typeof(ulong))
						result = TypeCode.UInt64;
					else if (type == typeof(string))
						result = TypeCode.String;
					else
						result = TypeCode.Object;
					return result;
				}

				private Type GetValueElementType()
				{
					Type valueType = m_attribute.ValueType;
					if (valueType.HasElementType)
						valueType = valueType.GetElementType();
					return valueType;
				}

				/// <summary>
				/// </summary>
				/// <param name="item"></param>
				/// <returns></returns>
				public override bool Remove(object item)
				{
					// Removal matches the stored value with Equals. The attribute becomes dirty
					// only when a value was actually removed.
					bool result = m_values.Remove(item);
					if (result)
						m_parent.m_dirtyAttributes.Add(m_attribute);
					return result;
				}

				/// <summary>
				/// </summary>
				/// <param name="value"></param>
				public override void Set(object value)
				{
					object[] vals = GetNativeValues(value);
					// No change is recorded when the new values have the same count and each is
					// already present, in any order. Example: {a,b} set to {b,a} leaves the
					// attribute clean. Otherwise the values are replaced and the attribute is
					// marked dirty.
					bool result = m_values.Count == vals.Length;

					if (result)
					{
						// validate all
						foreach(object v in vals)
						{
							if (!result)
								break;
							result = m_values.Contains(v);
						}
					}

					if (!result)
					{
						m_values.Clear();
						Array.ForEach<object>(vals, delegate(object val) { m_values.Add(val); });
						m_parent.m_dirtyAttributes.Add(m_attribute);
					}
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override AttributeType ToAttributeType(IFormatProvider provider)
				{
					AttributeType result = null;
					string val = this.ToString(provider);
					if (!String.IsNullOrEmpty(val)) result = AttributeType.Get(val);
					// Empty or unresolved names fall back to AttributeType.Unknown.
					return result ?? AttributeType.Unknown;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override AttributeType[] ToAttributeTypeArray(IFormatProvider provider)
				{
					List<AttributeType> results = new List<AttributeType>();
					foreach(string attributeName in this.ToStringArray(provider))
					{
						if (!String.IsNullOrEmpty(attributeName))
						{
							AttributeType attrType = AttributeType.Get(attributeName);
							// Names that AttributeType.Get doesn't resolve are dropped from the
							// result.
							if (attrType != null)
								results.Add(attrType);
						}
					}
					return results.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override bool ToBoolean(IFormatProvider provider)
				{
					bool result = false;
					// More than one value throws and no values give false. Strings must parse with
					// Boolean.TryParse, so "true" or "False" work but "1" throws
					// InvalidCastException.
					if (m_values.Count > 1)
						throw new InvalidCastException();

					if (m_values.Count > 0)
					{
						object val = m_values[0];
						IConvertible convertible = val as IConvertible;

						if (val is string)
						{
							if (!Boolean.TryParse((string) val, out result))
								throw new InvalidCastException();
						}
						else if (convertible != null)
							result = convertible.ToBoolean( provider );
						else if (val != null)
							throw new InvalidCastException();
					}
					return result;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override byte ToByte(IFormatProvider provider)
				{
					// Narrowing goes through ToInt64 and ToInt16 with plain casts. Under default
					// unchecked arithmetic, out-of-range values wrap instead of failing: 300
					// becomes (short)300 and then (byte)44.
					return (byte) this.ToInt16( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override byte[] ToByteArray(IFormatProvider provider)
				{
					System.Collections.IEnumerable collection;
					List<byte> result = new List<byte>();

					if (m_values.Count <= 0)
						return result.ToArray();

					// Handles both layouts: a single byte[] entry, where only the first entry is
					// read, or bytes stored one per entry. Any other content throws
					// InvalidCastException, and no values give an empty array.
					if (m_values[0] is byte[])
						collection = (System.Collections.IEnumerable) m_values[0];
					else if (m_values[0] is byte)
						collection = m_values;
					else
						collection = null;

					if (collection == null)
						throw new InvalidCastException();

					foreach(byte val in collection)
					{
						result.Add(val);
					}

					return result.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override byte[][] ToByteArrayArray(IFormatProvider provider)
				{
					System.Collections.IEnumerable collection;
					List<byte[]> result = new List<byte[]>();

					if (m_values.Count <= 0)
						return result.ToArray();

					// Each byte[] entry becomes one element, while bytes stored one per entry
					// count as a single value. Example: three byte[] entries give three arrays,
					// and sixteen byte entries give one 16-byte array.
					if (m_values[0] is byte[])
						collection = m_values;
					else if (m_values[0] is byte)
						collection = new object[]{ m_values };
					else
						collection = null;

					if (collection == null)
						throw new InvalidCastException();

					foreach(object entry in collection)
					{
						System.Collections.IEnumerable innerCollection = entry as System.Collections.IEnumerable;
						if (innerCollection == null)
							throw new InvalidCastException();

						List<byte> values = new List<byte>();
						foreach(byte val in innerCollection)
						{
							values.Add(val);
						}
						result.Add(values.ToArray());
					}

					return result.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override char ToChar(IFormatProvider provider)
				{
					return (char) this.ToInt16( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override ClassType ToClassType(IFormatProvider provider)
				{
					ClassType result = null;
					string val = this.ToString(provider);
					if (!String.IsNullOrEmpty(val)) result = ClassType.Get(val);
					return result ?? ClassType.Unknown;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override ClassType[] ToClassTypeArray(IFormatProvider provider)
				{
					List<ClassType> results = new List<ClassType>();
					foreach(string className in this.ToStringArray(provider))
					{
						if (!String.IsNullOrEmpty(className))
						{
							ClassType type = ClassType.Get(className);
							if (type != null)
								results.Add(type);
						}
					}
					return results.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override DateTime ToDateTime(IFormatProvider provider)
				{
					DateTime result = DateTime.MinValue;
					// More than one value throws; no values give DateTime.MinValue.
					if (m_values.Count > 1)
						throw new InvalidCastException();

					if (m_values.Count > 0)
					{
						object val = m_values[0];
						IConvertible convertible = val as IConvertible;

						if (val is string)
						{
							// A string without a time zone is read as UTC. A time-only string gets
							// the date 0001-01-01 instead of today.
							if (!DateTime.TryParse((string) val, provider, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault | DateTimeStyles.AssumeUniversal, out result))
								throw new InvalidCastException();
						}
						else if (convertible != null)
							result = convertible.ToDateTime( provider );
						else if (val != null)
							throw new InvalidCastException();
					}
					return result;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override decimal ToDecimal(IFormatProvider provider)
				{
					return this.ToInt64( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override DistinguishedName ToDistinguishedName(IFormatProvider provider)
				{
					DistinguishedName result = null;
					string val = this.ToString(provider);
					// No value or an empty string gives null.
					if (!String.IsNullOrEmpty(val)) result = DistinguishedName.Get(val);
					return result;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override DistinguishedName[] ToDistinguishedNameArray(IFormatProvider provider)
				{
					List<DistinguishedName> results = new List<DistinguishedName>();
					foreach(string dn in this.ToStringArray(provider))
					{
						if (!String.IsNullOrEmpty(dn))
						{
							DistinguishedName val = DistinguishedName.Get(dn);
							if (val != null)
								results.Add(val);
						}
					}
					return results.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override double ToDouble(IFormatProvider provider)
				{
					return this.ToInt64( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override GroupType ToGroupType(IFormatProvider provider)
				{
					return (GroupType) this.ToInt64(provider);
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override Guid ToGuid(IFormatProvider provider)
				{
					byte[] bytes = this.ToByteArray(provider);
					if (bytes.Length != 0 && bytes.Length != 16)
						throw new InvalidCastException();
					return new Guid(bytes);
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override short ToInt16(IFormatProvider provider)
				{
					return (short) this.ToInt64( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override int ToInt32(IFormatProvider provider)
				{
					return (int) this.ToInt64( provider );
				}

				/// <summary>
				/// </summary>
				/// <exception cref="System.InvalidCastException"></exception>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override long ToInt64(IFormatProvider provider)
				{
					long result = 0;
					// More than one value can't become a single number and raises
					// InvalidCastException; no values give 0.
					if (m_values.Count > 1)
						throw new InvalidCastException();

					if (m_values.Count > 0)
					{
						object val = m_values[0];
						// ADSI large integers arrive as COM objects with two 32-bit halves.
						// LowPart is cast to uint before combining so its sign bit is not spread
						// over HighPart. Example: HighPart 1 and LowPart -1 give 0x1FFFFFFFF =
						// 8589934591.
						IADsLargeInteger largeInteger = val as IADsLargeInteger;
						IConvertible convertible = val as IConvertible;

						if (val is string)
						{
							// Strings are parsed with NumberStyles.Any under the given provider,
							// so "1,000" with the invariant culture gives 1000. A string that
							// doesn't parse raises InvalidCastException rather than
							// FormatException.
							if (!Int64.TryParse((string) val, NumberStyles.Any, provider, out result))
								throw new InvalidCastException();
						}
						else if (largeInteger != null)
							result = (((long) largeInteger.HighPart) << 32 | (uint) largeInteger.LowPart);
						else if (convertible != null)
							result = convertible.ToInt64( provider );
						else if (val != null)
							throw new InvalidCastException();
					}
					return result;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override sbyte ToSByte(IFormatProvider provider)
				{
					// Example of the wrap under unchecked arithmetic: 200 becomes (sbyte)-56.
					return (sbyte) this.ToByte( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override SecurityIdentifier ToSecurityIdentifier(IFormatProvider provider)
				{
					byte[] bytes = this.ToByteArray(provider);
					// No bytes give null rather than a SID.
					SecurityIdentifier result = bytes.Length == 0 ? null : new SecurityIdentifier(bytes, 0);
					return result;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override SecurityIdentifier[] ToSecurityIdentifierArray(IFormatProvider provider)
				{
					List<SecurityIdentifier> results = new List<SecurityIdentifier>();
					foreach(byte[] bytes in this.ToByteArrayArray(provider))
					{
						SecurityIdentifier val = new SecurityIdentifier(bytes, 0);
						if (val == null)
							throw new InvalidCastException();
						results.Add(val);
					}
					return results.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override Sid ToSid(IFormatProvider provider)
				{
					byte[] bytes = this.ToByteArray(provider);
					// No bytes give null. Bytes that Sid.Get can't read throw
					// InvalidCastException.
					Sid result = (bytes.Length == 0 ? null : Sid.Get(bytes));
					if (bytes.Length > 0 && result == null)
						throw new InvalidCastException();
					return result;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override Sid[] ToSidArray(IFormatProvider provider)
				{
					List<Sid> results = new List<Sid>();
					foreach(byte[] bytes in this.ToByteArrayArray(provider))
					{
						Sid val = Sid.Get(bytes);
						if (val == null)
							throw new InvalidCastException();
						results.Add(val);
					}
					return results.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override float ToSingle(IFormatProvider provider)
				{
					return this.ToInt64( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override string ToString(IFormatProvider provider)
				{
					if (m_values.Count > 1)
						throw new InvalidCastException();
					// More than one value throws. A single value that isn't a string yields null
					// through the as-cast; an int value, for example, gives null.
					return (m_values.Count > 0) ? (m_values[0] as string) : null;
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override string[] ToStringArray(IFormatProvider provider)
				{
					List<string> results = new List<string>();
					foreach(object value in m_values )
					{
						// Values that aren't strings are skipped, so the array can be shorter than
						// Count.
						string val = value as string;
						if (val != null)
							results.Add( val );
					}
					return results.ToArray();
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override ushort ToUInt16(IFormatProvider provider)
				{
					return (ushort) this.ToInt16( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override uint ToUInt32(IFormatProvider provider)
				{
					// Example of the wrap under unchecked arithmetic: -1 becomes 4294967295.
					return (uint) this.ToInt32( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				public override ulong ToUInt64(IFormatProvider provider)
				{
					return (ulong) this.ToInt64( provider );
				}

				/// <summary>
				/// </summary>
				/// <param name="provider"></param>
				/// <returns></returns>
				protected override UserAccountControl ToUserAccountControl(IFormatProvider provider)
				{
					return (UserAccountControl) this.ToInt64( provider );
				} 
			} // end of PropertyValueCollection class

			/// <summary>
			/// This is a dispatch interface, so the COM large-integer objects returned by ADSI can
			/// be cast to it and read in ToInt64.
			/// </summary>
			[System.Runtime.InteropServices.Guid("9068270B-0939-11D1-8BE1-00C04FD8D503"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
			private interface IADsLargeInteger
			{
				#region Properties
			int HighPart
			{
				get;
				set;
			}

			int LowPart
			{
				get;
				set;
			}
				#endregion
			} // end of IADsLargeInteaeger interface
		} // end of PropertiesList class
	}
}
