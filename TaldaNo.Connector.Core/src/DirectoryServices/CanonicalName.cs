using System;
using System.Runtime.Serialization;
using TaldaNo.Connector.Core.DirectoryServices;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// This class represents 'active directory canonical name' data type.
    /// </summary>
    /// <example>
    /// The following example code demonstrate how to manipulate DirectoryObject 'canonicalName' attribute.
    /// <code>
    /// DirectoryObject user;
    /// user.CanonicalName.Get(@"corp.example/Users/Jane Doe");
    /// </code>
    /// </example>
    [Serializable]
    public class CanonicalName : ISerializable
    {
        /// <summary>
        /// ActiveDirectory attribute name for Object name
        /// </summary>
        private const string ATTRIBUTE_CANONICALNAME = "canonicalName";

        /// <summary>
        /// Only m_name is serialized. m_parent is a cache that is rebuilt on first use after
        /// deserialization.
        /// </summary>
        private ObjectName m_name;
        private CanonicalName m_parent;

        /// <summary>
        /// Gets the domain name in the distinguished name
        /// </summary>
        public string Domain
        {
            get
            {
                return m_name.Domain;
            }
        }

        /// <summary>
        /// Gets the parent of specified directory object from the canonicalName
        /// </summary>
        public CanonicalName Parent
        {
            get
            {
                // The parent is computed once and cached, and the name itself never changes after
                // creation.
                if (m_parent == null)
                {
                    string canonicalName = m_name.CanonicalNameString;
                    // A '/' preceded by a backslash is part of a name, not a path separator, so it
                    // is not treated as a split point.
                    char ESCAPE_CHAR = '\\';
                    char DOMAIN_DELIMITER = '/';

                    string parentName = String.Empty;

                    // Scans from the end for the last unescaped '/'. For example,
                    // "corp.example/Users/Jane Doe" gives "corp.example/Users", and
                    // "corp.example/Users" gives "corp.example".
                    for (int i = canonicalName.Length - 1; i >= 0; i--)
                    {
                        // The i > 0 guard keeps canonicalName[i - 1] in range. A '/' at index 0 is
                        // never used as a split.
                        if (DOMAIN_DELIMITER == canonicalName[i]
                            && i > 0 && canonicalName[i - 1] != ESCAPE_CHAR)
                        {
                            parentName = canonicalName.Substring(0, i);
                            break;
                        }
                    }

                    // A parent with no '/' left is a bare domain, so a trailing '/' is added to
                    // keep canonical form. "corp.example" becomes "corp.example/". If no split
                    // point was found, parentName is empty and becomes "/".
                    if (parentName.IndexOf(DOMAIN_DELIMITER) < 0)
                    {
                        parentName = parentName + DOMAIN_DELIMITER;
                    }

                    // Creates a new instance through the same parsing path as Get.
                    m_parent = CanonicalName.Get(parentName);
                }

                return m_parent;
            }
        }

        /// <summary>
        /// Creates an instance of <code>CanonicalName</code>
        /// </summary>
        private CanonicalName()
        {
        }

        /// <summary>
        /// Creates an instance of <code>CanonicalName</code> with serialized data.
        /// </summary>
        /// <param name="info">The <code>SerializationInfo</code> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <code>StreamingContext</code> that contains contextual information about the source or destination.</param>
        protected CanonicalName(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The key must match the one written in GetObjectData.
            m_name = (ObjectName)info.GetValue("CanonicalName::m_name", typeof(ObjectName));
        }

        /// <summary>
        /// Gets <code>CanonicalName</code>
        /// by canonical name text.
        /// </summary>
        /// <example>
        /// <code>
        /// DirectoryObject user;
        /// user.CanonicalName.Get(@"corp.example/Users/Jane Doe");
        /// </code>
        /// </example>
        /// <param name="canonicalName">Canonical name string of active directory.</param>
        /// <returns>Newly created <code>CanonicalName</code> instance.</returns>
        internal static CanonicalName CreateInstance(string canonicalName)
        {
            CanonicalName c = new CanonicalName();
            c.m_name = ObjectName.CreateInstanceFromCanonicalName(canonicalName);
            return c;
        }

        internal static CanonicalName CreateInstance(System.DirectoryServices.DirectoryEntry de)
        {
            // The attribute value is cast directly to string, so a missing or multi-valued
            // canonicalName is not handled here.
            string canonicalName = (string)(de.Properties[CanonicalName.ATTRIBUTE_CANONICALNAME].Value);

            return CanonicalName.CreateInstance(canonicalName);
        }

        /// <summary>
        /// The equals method for the CanonicalName
        /// </summary>
        /// <param name="obj">The compared object</param>
        /// <returns>If the object is same</returns>
        public override bool Equals(object obj)
        {
            CanonicalName target = obj as CanonicalName;

            if (target == null)
            {
                return false;
            }

            // Ordinal, case-sensitive comparison on the canonical string. This is stricter than
            // the case-insensitive domain comparison in AuthzManager.
            return this.m_name.CanonicalNameString.Equals(target.m_name.CanonicalNameString);
        }

        /// <summary>
        /// Creates an instance of <code>CanonicalName</code> for the specified canonical name.
        /// </summary>
        public static CanonicalName Get(string canonicalName)
        {
            return CanonicalName.CreateInstance(canonicalName);
        }

        /// <summary>
        /// Gets <code>DistinguishedName</code>
        /// from corresponding canonical name by looking up specified directory service.
        /// </summary>
        /// <param name="ds">Directory service.</param>
        /// <returns>DistinguishedName</returns>
        public DistinguishedName GetDistinguishedName(DirectoryService ds)
        {
            return this.m_name.GetDistinguishedNameObject(ds);
        }

        /// <summary>
        /// Gets the hash code for the canonical name
        /// </summary>
        /// <returns>The hash code for current canonical name</returns>
        public override int GetHashCode()
        {
            // Hashes the same string that Equals compares, so equal names share a hash code.
            return this.m_name.CanonicalNameString.GetHashCode();
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo">SerializationInfo</see> with the data
        /// needed to serialize the target object.
        /// </summary>
        /// <param name="info">Serialized <see cref="SerializationInfo">property back</see></param>
        /// <param name="context">Serialization context</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The key "CanonicalName::m_name" must stay identical to the one read in the
            // serialization constructor.
            info.AddValue("CanonicalName::m_name", this.m_name, typeof(ObjectName));
        }

        /// <summary>
        /// Gets string representing this <code>CanonicalName</code>.
        /// </summary>
        /// <returns>String representing this <code>CanonicalName</code>.</returns>
        public override string ToString()
        {
            return this.m_name.CanonicalNameString;
        }
    }
}
