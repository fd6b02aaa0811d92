using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace TaldaNo.Connector.Core.DirectoryServices
{
	/// <summary>A corps of related information describing an Active Directory. A DirectorySchema holds
	/// a collections of ClassSchema object and AttributeSchema objects. It also provide methods for
	/// retrieving the schema objects.</summary>
	[Serializable]
	public class DirectorySchema : ISerializable
	{
        /// <summary>
        /// Keyed by ClassType, so lookups depend on ClassType's own equality; this field is null
        /// until the factory or deserialization constructor sets it.
        /// </summary>
        private IDictionary<ClassType, ClassSchema> m_classes;

        private IDictionary<AttributeType, AttributeSchema> m_attributes;

        /// <summary>An AttributeType-keyed Directionary of AttributeSchema objects</summary>
        public virtual IDictionary<AttributeType, AttributeSchema> Attributes
        {
            // Returns the stored dictionary itself, so callers that change it change this schema.
            get { return m_attributes; }
        }

		/// <summary>A ClassType-keyed Directionary of ClassSchema objects</summary>
		public virtual IDictionary<ClassType, ClassSchema> Classes
		{
			get { return m_classes; }
		}

		/// <summary>Default constructor, used by the factory method.</summary>
		protected DirectorySchema()
		{
		}

		/// <summary>This constructor is internal by necessity. It is provided for deserialization.</summary>
		protected DirectorySchema(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// The keys "Schema::m_classes" and "Schema::m_attributes" must match those written in
			// GetObjectData, or deserialization fails.
			m_classes = (IDictionary<ClassType, ClassSchema>)info.GetValue("Schema::m_classes", typeof(IDictionary<ClassType, ClassSchema>));
			m_attributes = (IDictionary<AttributeType, AttributeSchema>)info.GetValue("Schema::m_attributes", typeof(IDictionary<AttributeType, AttributeSchema>));
		}

		/// <summary>Factory method creating a schema from the given classes and attributes.</summary>
		protected internal static DirectorySchema CreateInstance(IDictionary<ClassType, ClassSchema> classes, IDictionary<AttributeType, AttributeSchema> attributes)
		{
            // The dictionaries are stored as given, not copied, so later changes by the caller
            // show through this schema.
            return new DirectorySchema { m_classes = classes, m_attributes = attributes };
		}

		/// <summary>.Net Framework integration</summary>
		/// <param name="info">Object to be serialized.</param>
		/// <param name="context">Context for serialization.</param>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// Serialized with the runtime type of each dictionary, so that concrete type and its
			// contents must be serializable; a null dictionary throws here.
			info.AddValue("Schema::m_classes", m_classes, m_classes.GetType());
			info.AddValue("Schema::m_attributes", m_attributes, m_attributes.GetType());
		}
	}
}
