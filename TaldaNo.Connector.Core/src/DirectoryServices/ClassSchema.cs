using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// This class represents schema that can be assigned to objects in the <code>Active Directory</code>.
    /// </summary>
    [Serializable]
    public abstract class ClassSchema : ISerializable
    {
        /// <summary>
        /// Gets all auxiliary classes of this schema class.
        /// </summary>
        public abstract System.Collections.Generic.ICollection<ClassType> AuxiliaryClasses
        {
            get; 
        }

        /// <summary>
        /// Gets a <code>ClassType</code> associated to this class schema.
        /// </summary>
        public abstract ClassType ClassSchemaType
        {
            get;
        }

        /// <summary>
        /// Gets the name of this class schema.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return ClassSchemaType.Name;
            }
        }

        /// <summary>
        /// Gets default ACL for instances assigned this class schema in string format.
        /// </summary>
        public abstract string DefaultSecurityDescriptorString
        {
            get;
        }

        /// <summary>
        /// Gets all mandatory attribute types of this schema class.
        /// </summary>
        public abstract System.Collections.Generic.ICollection<AttributeType> MandatoryAttributes
        {
            get;
        }

        /// <summary>
        /// Gets optional attribute types of this schema class.
        /// </summary>
        public abstract System.Collections.Generic.ICollection<AttributeType> OptionalAttributes
        {
            get;
        }

        /// <summary>
        /// Returns distinguished name attribute type.
        /// This is the attribute defined 'rdnAttId' in the schema.
        /// </summary>
        public abstract AttributeType RdnAttribute
        {
            get;
        }

        /// <summary>
        /// Gets schema ID GUID of this class schema.
        /// </summary>
        public abstract System.Guid SchemaIdGuid
        {
            get;
        }

        /// <summary>
        /// Creates an instance of <code>ClassSchema</code>.
        /// </summary>
        protected ClassSchema()
        {
        }

        protected internal static ClassSchema GetClassSchema(DirectoryObject schemaObject)
        {
            return ClassSchemaImpl.GetClassSchema(schemaObject);
        }

        #region ISerializable Members

        /// <summary>
        /// Writes nothing. ClassSchemaImpl re-implements ISerializable explicitly, so serializing
        /// the concrete object uses its own GetObjectData.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion

        /// <summary>
        /// This class represents schema that can be assigned to objects in the <code>Active Directory</code>.
        /// </summary>
        [Serializable]
        private class ClassSchemaImpl : ClassSchema, IDisposable, ISerializable
        {
            private DirectoryObject m_schemaObject;
            private bool m_hasDisposed;

            #region Accessor methods
            /// <summary>
            /// Gets all auxiliary classes of this schema class.
            /// </summary>
            public override System.Collections.Generic.ICollection<ClassType> AuxiliaryClasses
            {
                get
                {
                    // Every accessor checks disposal first, because m_schemaObject is released in
                    // Dispose.
                    this.CheckDisposed();

                    List<ClassType> results = new List<ClassType>();
                    List<string> names = new List<string>();

                    // The null objectClass means the starting class is never treated as its own
                    // superclass. Values from the whole subClassOf chain are gathered without
                    // duplicates.
                    CollectAttribute(
                        m_schemaObject,
                        null,
                        names,
                        AttributeType.SystemAuxiliaryClass,
                        AttributeType.AuxiliaryClass
                    );

                    foreach (string auxClassName in names)
                    {
                        // Auxiliary class names that the directory cannot resolve are silently
                        // left out.
                        ClassType ct = m_schemaObject.DirectoryService.GetClassType(auxClassName);
                        if (ct != null)
                        {
                            results.Add(ct);
                        }
                    }
                    return results.AsReadOnly();
                }
            }

            /// <summary>
            /// Gets a <code>ClassType</code> associated to this class schema.
            /// </summary>
            public override ClassType ClassSchemaType
            {
                get
                {
                    this.CheckDisposed();

                    // Resolved by lDAPDisplayName. An unknown name throws instead of returning
                    // null.
                    ClassType classType = m_schemaObject.DirectoryService.GetClassType(this.Name);
                    if (classType == null)
                    {
                        throw new NotImplementedException(Properties.Resources.ERROR_NOT_IMPLEMENTED_EXCEPTION);
                    }

                    return classType;
                }
            }

            /// <summary>
            /// Gets default ACL for instances assigned this class schema in string format.
            /// </summary>
            public override string DefaultSecurityDescriptorString
            {
                get
                {
                    this.CheckDisposed();
                    // ToString on the property value gives the same text as a string cast.
                    return m_schemaObject.Properties[AttributeType.DefaultSecurityDescriptor].ToString();
                }
            }

            /// <summary>
            /// Gets all mandatory attribute types of this schema class.
            /// </summary>
            public override System.Collections.Generic.ICollection<AttributeType> MandatoryAttributes
            {
                get
                {
                    this.CheckDisposed();

                    List<AttributeType> results = new List<AttributeType>();
                    List<string> names = new List<string>();

                    CollectAttribute(
                        m_schemaObject,
                        null,
                        names,
                        AttributeType.SystemMustContain,
                        AttributeType.MustContain
                    );

                    foreach (string mustContainName in names)
                    {
                        AttributeType at = m_schemaObject.DirectoryService.GetAttributeType(mustContainName);
                        if (at != null)
                        {
                            results.Add(at);
                        }
                    }

                    // Mandatory attributes of auxiliary classes are appended without duplicate
                    // filtering, so an attribute can appear more than once.
                    foreach (ClassType auxClass in this.AuxiliaryClasses)
                    {
                        ClassSchema auxClassSchema = m_schemaObject.DirectoryService.Schema.Classes[auxClass];
                        results.AddRange(auxClassSchema.MandatoryAttributes);
                    }

                    // The RDN attribute is always mandatory, even if no mustContain lists it. It
                    // is added once, at the end.
                    if (!results.Contains(this.RdnAttribute))
                    {
                        results.Add(this.RdnAttribute);
                    }
                    return results.AsReadOnly();
                }
            }

            /// <summary>
            /// Gets the name of this class schema.
            /// </summary>
            public override string Name
            {
                get
                {
                    this.CheckDisposed();
                    return m_schemaObject.Properties[AttributeType.LdapDisplayName].ToString();
                }
            }

            /// <summary>
            /// Gets optional attribute types of this schema class.
            /// </summary>
            public override System.Collections.Generic.ICollection<AttributeType> OptionalAttributes
            {
                get
                {
                    this.CheckDisposed();

                    List<AttributeType> results = new List<AttributeType>();
                    List<string> names = new List<string>();

                    CollectAttribute(
                        m_schemaObject,
                        null,
                        names,
                        AttributeType.SystemMayContain,
                        AttributeType.MayContain
                    );

                    foreach (string mayContainName in names)
                    {
                        AttributeType at = m_schemaObject.DirectoryService.GetAttributeType(mayContainName);
                        if (at != null)
                        {
                            results.Add(at);
                        }
                    }

                    // Auxiliary optional attributes are likewise appended as-is, without
                    // de-duplication.
                    foreach (ClassType auxClass in this.AuxiliaryClasses)
                    {
                        ClassSchema auxClassSchema = m_schemaObject.DirectoryService.Schema.Classes[auxClass];
                        results.AddRange(auxClassSchema.OptionalAttributes);
                    }

                    return results.AsReadOnly();
                }
            }

            /// <summary>
            /// Returns distinguished name attribute type.
            /// </summary>
            public override AttributeType RdnAttribute
            {
                get
                {
                    this.CheckDisposed();
                    // Throws when rdnAttId does not resolve to an attribute type, so RdnAttribute,
                    // and with it MandatoryAttributes, never yield null.
                    string rdnAttId = m_schemaObject.Properties[AttributeType.RdnAttId].ToString();

                    AttributeType attributeType = m_schemaObject.DirectoryService.GetAttributeType(rdnAttId);
                    if (attributeType == null)
                    {
                        throw new NotImplementedException(Properties.Resources.ERROR_NOT_IMPLEMENTED_EXCEPTION);
                    }

                    return attributeType;
                }
            }

            /// <summary>
            /// Gets schema ID GUID of this class schema.
            /// </summary>
            public override Guid SchemaIdGuid
            {
                get
                {
                    this.CheckDisposed();
                    return (Guid)m_schemaObject.Properties[AttributeType.SchemaIDGuid];
                }
            }
            #endregion


            /// <summary>
            /// Creates an instance of <code>ClassSchema</code>.
            /// For internal use only.
            /// </summary>
            internal ClassSchemaImpl()
            {
            }

            /// <summary>
            /// Creates an instance of <code>ClassSchema</code> with serialised data.
            /// </summary>
            /// <param name="info">The <code>SerializationInfo</code> that holds the serialized object data about the exception being thrown.</param>
            /// <param name="context">The <code>StreamingContext</code> that contains contextual information about the source or destination.</param>
            protected ClassSchemaImpl(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                {
                    throw new ArgumentNullException("info");
                }

                // Reads the key written by the explicit GetObjectData below. The disposal flag is
                // not serialized, so a deserialized instance starts undisposed.
                m_schemaObject = (DirectoryObject)info.GetValue("ClassSchemaImpl::m_schemaObject", typeof(DirectoryObject));
            }

            /// <summary>
            /// Gets properties and collects all the values into <see href="list">list</see>
            /// if the values of the properties are not duplicate.
            /// </summary>
            /// <param name="val">Retrieved property value</param>
            /// <param name="list">Listr storing the values</param>
            private static void AddToList(object val, List<string> list)
            {
                // The value may be a single string or an array of ClassType, AttributeType or
                // string items. Each item is reduced to its name, and nulls and repeats are
                // skipped, so list order is first-seen order.
                Array values = val as Array;
                string str = val as string;
                if (values != null)
                {
                    foreach (object o in values)
                    {
                        ClassType ct = o as ClassType;
                        AttributeType at = o as AttributeType;
                        string s = (ct != null) ? ct.Name :
                            (at != null) ? at.AttributeName :
                            o as string;
                        if (s != null && !list.Contains(s))
                        {
                            list.Add(s);
                        }
                    }
                }
                else if (str != null && !list.Contains(str))
                {
                    list.Add(str);
                }
            }

            /// <summary>
            /// Check if the schema objetc has already been disposed.
            /// </summary>
            protected void CheckDisposed()
            {
                if (m_hasDisposed)
                {
                    throw new ObjectDisposedException(this.ToString());
                }
            }

            /// <summary>
            /// Gets the attribute values and collect them into list.
            /// </summary>
            /// <param name="obj">The object being inspected</param>
            /// <param name="objectClass">The class schema name of the object</param>
            /// <param name="list">The list to store considerated values</param>
            /// <param name="attrs">The attribute types considerated</param>
            private static void CollectAttribute(DirectoryObject obj, string objectClass, List<string> list, params AttributeType[] attrs)
            {
                foreach (AttributeType attr in attrs)
                {
                    // Add property values
                    AddToList(Convert.ChangeType(obj.Properties[attr], attr.ValueType), list);
                }

                // Recursively looking up super classes
                string subClassOf = obj.Properties[AttributeType.SubClassOf].ToString();
                if (!string.IsNullOrEmpty(subClassOf) && !string.Equals(subClassOf, objectClass))
                {
                    SearchFilter searchFilter
                        = SearchFilter.And(
                            SearchFilter.EqualityMatch(AttributeType.ObjectCategory, "classSchema"),
                            SearchFilter.EqualityMatch(AttributeType.LdapDisplayName, subClassOf)
                    );

                    // Superclasses are searched one level under the schema object's parent
                    // container, matched by lDAPDisplayName. Only the attributes listed here are
                    // loaded for each result.
                    using (IDirectoryObjectCollection results
                        = obj.Parent.Find(
                            System.DirectoryServices.SearchScope.OneLevel,
                            searchFilter,
                            AttributeType.SubClassOf,
                            AttributeType.SystemMustContain,
                            AttributeType.MustContain,
                            AttributeType.SystemMayContain,
                            AttributeType.MayContain,
                            AttributeType.SystemAuxiliaryClass,
                            AttributeType.AuxiliaryClass
                        )
                    )
                    {
                        foreach (DirectoryObject superClass in results)
                        {
                            // The current superclass name is passed down as objectClass, so a
                            // class whose subClassOf points to itself stops the recursion.
                            CollectAttribute(superClass, subClassOf, list, attrs);
                        }
                    }
                }
            }

            /// <summary>
            /// Implements Disposable pattern.
            /// </summary>
            /// <param name="isDisposing">Indicates the object is disposing, not finalizing.</param>
            protected virtual void Dispose(bool isDisposing)
            {
                // The lock keeps concurrent Dispose calls from disposing m_schemaObject twice.
                lock (this)
                {
                    // m_schemaObject is disposed only on explicit disposal, not from a finalizer.
                    // The flag is set on both paths, so later accessor calls throw
                    // ObjectDisposedException.
                    if (!m_hasDisposed & isDisposing)
                    {
                        m_schemaObject.Dispose();
                    }

                    m_hasDisposed = true;
                }
            }

            /// <summary>
            /// Disposes instance explicit fasion.
            /// </summary>
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Gets an instance of <code>ClassSchema</code>.
            /// </summary>
            /// <param name="schemaObject">DirectoryEntry associated to schema object it this schema instance represents.</param>
            /// <returns>An instance of <code>ClassSchema</code>.</returns>
            internal static ClassSchemaImpl GetClassSchema(DirectoryObject schemaObject)
            {
                ClassSchemaImpl instance = new ClassSchemaImpl();
                // The instance takes ownership of schemaObject and disposes it in Dispose, so the
                // caller must not dispose or reuse it.
                instance.m_schemaObject = schemaObject;
                return instance;
            }

            #region ISerializable members

            /// <summary>
            /// Populates a <see cref="SerializationInfo">SerializationInfo</see> with the data
            /// needed to serialize the target object.
            /// </summary>
            /// <param name="info">Serialized <see cref="SerializationInfo">property back</see></param>
            /// <param name="context">Serialization context</param>
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                {
                    throw new ArgumentNullException("info");
                }

                info.AddValue("ClassSchemaImpl::m_schemaObject", m_schemaObject, typeof(DirectoryObject));
            }

            #endregion

        }

    }
}
