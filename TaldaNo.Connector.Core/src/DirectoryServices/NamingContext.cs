using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory;

namespace TaldaNo.Connector.Core.DirectoryServices
{
	/// <summary>
	/// Encapsulates a <see cref="NamingContext"/>.
	/// </summary>
	[Serializable]
	public class NamingContext : IDisposable, ISerializable
	{
		private DirectoryService m_ds;
		private string m_ncName;
		private string m_dnsRoot;
		/// <summary>
		/// The distinguished name of the trust parent.
		/// </summary>
		protected string m_trustParentDN;
		private DirectoryObject m_rootObj;
		private NamingContext m_parent;
		private bool m_hasDisposed;

		/// <summary>
		/// Gets the <see cref="DirectoryObject"/> for this instance.
		/// </summary>
		public virtual DirectoryObject DirectoryObject
		{
			get
			{
				if (m_rootObj == null)
				{
					// Fetched once and then owned by this instance. Dispose releases it.
					m_rootObj = m_ds.GetDirectoryObject(DistinguishedName.Get(m_ncName));
				}
				return m_rootObj;
			}
		}

		/// <summary>
		/// Gets the DirectoryService.
		/// </summary>
		public DirectoryService DirectoryService
		{
			get { return m_ds; }
		}

		/// <summary>
		/// Gets the DnsRoot.
		/// </summary>
		protected string DnsRoot
		{
			get { return m_dnsRoot; }
		}

		/// <summary>
		/// Gets  a <see cref="bool"/> indicating if the object had been disposed.
		/// </summary>
		protected bool HasDisposed
		{
			get { return m_hasDisposed; }
		}

		/// <summary>
		/// Gets the NCName.
		/// </summary>
		public virtual string NCName
		{
			get { return m_ncName; }
		}

		/// <summary>
		/// Gets the <see cref="NamingContext"/> representing the parent.
		/// </summary>
		public virtual NamingContext Parent
		{
			get
			{
				// Resolved only when a trust parent DN is set. If the lookup returns null,
				// m_parent stays null and the lookup runs again on the next access.
				if (m_parent == null && (!string.IsNullOrEmpty(m_trustParentDN)))
				{
					// The cross-reference object is only needed to build the parent, so it is
					// disposed as soon as CreateInstance returns.
					using (DirectoryObject parentCR = m_ds.GetDirectoryObject(DistinguishedName.Get(m_trustParentDN)))
					{
						if (parentCR != null)
						{
							// The parent created here is owned by this instance and disposed along
							// with it.
							m_parent = CreateInstance(m_ds, parentCR);
						}
					}
				}
				return m_parent;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamingContext"/> class.
		/// </summary>
		/// <param name="ds">The ds.</param>
		/// <param name="ncName">Name of the NC.</param>
		/// <param name="dnsRoot">The DNS root.</param>
		/// <param name="trustParentDN">The trust parent DN.</param>
		protected NamingContext(DirectoryService ds, string ncName, string dnsRoot, string trustParentDN)
			: base()
		{
			m_ds = ds;
			m_ncName = ncName;
			m_dnsRoot = dnsRoot;
			m_trustParentDN = trustParentDN;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamingContext"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		protected NamingContext(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// Each name must match the one written in GetObjectData.
			m_ds = (DirectoryService)info.GetValue("NamingContext::m_ds", typeof(DirectoryService));
			m_ncName = info.GetString("NamingContext::m_ncName");
			m_dnsRoot = info.GetString("NamingContext::m_dnsRoot");
			m_trustParentDN = info.GetString("NamingContext::m_trustParentDN");
			m_hasDisposed = info.GetBoolean("NamingContext::m_hasDisposed");
			m_rootObj = (DirectoryObject)info.GetValue("NamingContext::m_rootObj", typeof(DirectoryObject));
			m_parent = (NamingContext)info.GetValue("NamingContext::m_parent", typeof(NamingContext));
		}

		internal static NamingContext CreateInstance(DirectoryService ds, DirectoryObject crossRef)
		{
			NamingContext nc;
			// Domain cross-references get the ADDomain subtype. Every other cross-reference
			// becomes a plain NamingContext.
			if (ADDomain.IsDomain(crossRef))
			{
				nc = ADDomain.CreateInstance(ds, crossRef);
			}
			else
			{
				// Each direct (string) cast throws InvalidCastException if the attribute holds a
				// non-string value. A missing attribute that comes back as null gives a null
				// field.
				string ncName = (string)crossRef.Properties[AttributeType.NCName];
				string dnsRoot = (string)crossRef.Properties[AttributeType.DnsRoot];
				string trustParentDN = (string)crossRef.Properties[AttributeType.TrustParent];
				nc = new NamingContext(ds, ncName, dnsRoot, trustParentDN);
			}
			return nc;
		}

		/// <summary>
		/// Dispose method to clean up <see cref="DirectoryObject"/> and <see cref="Parent"/> <see cref="NamingContext"/> member variables.
		/// </summary>
		/// <param name="isDisposing"><c>true</c> if the object is being disposed explicitly, <c>false</c> if the object is finalizing</param>
		protected virtual void Dispose(bool isDisposing)
		{
			lock (this)
			{
				// Only an explicit Dispose releases the root object and the parent. The finalizer
				// only marks the instance disposed.
				if (!m_hasDisposed & isDisposing)
				{
					if (m_rootObj != null)
					{
						m_rootObj.Dispose();
					}
					if (m_parent != null)
					{
						m_parent.Dispose();
					}
				}
				m_hasDisposed = true;
			}
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0"
			, Justification = "String.Equals handles null values correctly")]
		public override bool Equals(object obj)
		{
			bool retVal = false;
			NamingContext nc = obj as NamingContext;
			if (nc != null)
			{
				// Identity is the NC name alone, compared ordinally and case-sensitively. A null
				// NCName on this instance throws NullReferenceException.
				retVal = NCName.Equals(nc.NCName);
			}
			return retVal;
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="NamingContext"/> class.
		/// </summary>
		~NamingContext()
		{
			Dispose(false);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		[SuppressMessage("Microsoft.Usage", "CA2303:Do not hardcode locale specific strings as parameters"
			, Justification = "Using invariant StringComparison")]
		[SuppressMessage("Microsoft.Usage", "CA1303:Do not pass literals as localized parameters", MessageId = "System.String.Format(System.String,System.Object[])"
			, Justification = "Using invariant StringComparison")]
		public override int GetHashCode()
		{
			// Kept consistent with Equals: both depend only on NCName.
			return NCName.GetHashCode();
		}

		#region ISerializable Members

		/// <summary>
		/// Gets the data necessary to serialize this instance.
		/// </summary>
		/// <param name="info">A <see cref="SerializationInfo"/> object ready to populated with data</param>
		/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// Writing the runtime type requires m_ds to be non-null when serializing.
			info.AddValue("NamingContext::m_ds", m_ds, m_ds.GetType());
			info.AddValue("NamingContext::m_ncName", m_ncName);
			info.AddValue("NamingContext::m_dnsRoot", m_dnsRoot);
			info.AddValue("NamingContext::m_trustParentDN", m_trustParentDN);
			info.AddValue("NamingContext::m_hasDisposed", m_hasDisposed);
			info.AddValue("NamingContext::m_rootObj", m_rootObj, typeof(DirectoryObject));
			info.AddValue("NamingContext::m_parent", m_parent, typeof(NamingContext));
		}

		#endregion

		/// <summary>
		/// Converts this <see cref="NamingContext"/> to its human readable representation.
		/// </summary>
		public override string ToString()
		{
			return NCName;
		}
	}
}
