using System;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace TaldaNo.Connector.Core.DirectoryServices
{
	/// <summary>A DN unambiguously identifies the container or object and, if such an object
	///  exists in the directory, the DN is the same as the distinguishedName attribute of
	///  that object. A DN is presented in the following format:
	///  
	///  CN=name,OU=unit,DC=domain,DC=com
	///  
	///  Reference: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/adsi/adsi/dn_format.asp</summary>
	[Serializable]
	public class DistinguishedName : ISerializable
	{
        /// <summary>The distinguishedName attribute of an object.</summary>
        private const string ATTRIBUTE_DN = "distinguishedName";

        /// <summary>Information about a distinguished name of an object in a directory.
        /// This includes legacy, canonical, and external forms.</summary>
        private ObjectName m_name;

        /// <summary>The Canonical Name of the object.</summary>
        public CanonicalName CanonicalName
        {
            // All three name views come from the single ObjectName built once from the DN string.
            get { return m_name.CanonicalNameObject; }
        }

        /// <summary>The domain part of the object's DistinguishedName.
        /// 
        /// This is analogous to ObjectName.Domain. It is named so as to
        /// not conflict with the Domain CSSP object.</summary>
        public string Domain
        {
            get { return m_name.Domain; }
        }

        /// <summary>The Distinguished Name of an object's parent.</summary>
        public DistinguishedName ParentDN
        {
            get { return m_name.ParentDistinguishedNameObject; }
        }

		/// <summary>Default constructor, used by the factory methods.</summary>
		private DistinguishedName()
		{
		}

		/// <summary>This constructor is internal by necessity. It is provided for deserialization.</summary>
		protected DistinguishedName(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// The key must match "DistinguishedName::m_name" in GetObjectData.
			m_name = (ObjectName)info.GetValue("DistinguishedName::m_name", typeof(ObjectName));
		}

		internal static DistinguishedName CreateInstance(string dn)
		{
            return new DistinguishedName { m_name = ObjectName.CreateInstanceFromDN(dn) };
		}

		internal static DistinguishedName CreateInstance(DirectoryEntry de)
		{
			// Reads only the distinguishedName property; the cast yields null if the entry has no
			// such value, and that null goes on to ObjectName.CreateInstanceFromDN.
			return CreateInstance((string)de.Properties[ATTRIBUTE_DN].Value);
		}

		/// <summary>Operator==()</summary>
		/// <param name="obj">The Object to compare to this one</param>
		/// <returns>True if the distinguishedName attributes are equal.</returns>
		public override bool Equals(object obj) 
		{
			var dn = obj as DistinguishedName;
			if (dn == null)
				return false;
			// Comparison is ordinal and case-sensitive on the stored string, so "CN=a,DC=x" and
			// "cn=a,dc=x" are unequal, as is any difference in spacing.
			return m_name.DistinguishedNameString.Equals(dn.m_name.DistinguishedNameString);
		}

		/// <summary>Simple factory method responsible for creating a DistinguishedName object from a given string.</summary>
		/// <param name="dn">The distinguished name string from which to create a DistinguishedName object</param>
		/// <returns>a DistinguishedName instance</returns>
		public static DistinguishedName Get(string dn)
		{
			return CreateInstance(dn);
		}

		/// <summary>Default implementation of hashing function.</summary>
		/// <returns>HashCode of object</returns>
		public override int GetHashCode() 
		{
			// Hashes the same string Equals compares, so equal names always hash alike and can
			// serve as dictionary keys.
			return m_name.DistinguishedNameString.GetHashCode();
		}

		/// <summary>.Net Framework integration</summary>
		/// <param name="info">Object to be serialized.</param>
		/// <param name="context">Context for serialization.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			info.AddValue("DistinguishedName::m_name", m_name, typeof(ObjectName));
		}

        /// <summary>Operator to combine two Distinguished Names.</summary>
        /// <param name="domainDn">A Distinguished Name representing a domain.</param>
        /// <param name="partialDn">A partial Distinguished Name.</param>
        /// <returns>A complete Distinguished Name for an object.</returns>
		public static DistinguishedName operator+(DistinguishedName domainDn, DistinguishedName partialDn)
		{
		    // The partial name goes first because a DN runs from the object up to the root.
		    const string PATH_FORMAT = "{0},{1}";
            // Example: domain "DC=domain,DC=com" plus partial "CN=name,OU=unit" gives
            // "CN=name,OU=unit,DC=domain,DC=com". The result is parsed again through Get, and a
            // null operand throws when ToString is called on it.
            return Get(string.Format(CultureInfo.InvariantCulture, PATH_FORMAT, partialDn.ToString(), domainDn.ToString()));
		}

		/// <summary>Overriden from standard Object class.</summary>
		/// <returns>The distinguishedName attribute of the object.</returns>
		public override string ToString()
		{
			// Returns the same string used for equality and hashing, so it round-trips through
			// Get.
			return m_name.DistinguishedNameString;
		}
	}
}
