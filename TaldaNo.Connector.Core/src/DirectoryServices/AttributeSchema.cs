using System;
using System.Runtime.Serialization;
using TaldaNo.Connector.Core.Properties;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// An abstract base for segregating schema implementations
    /// </summary>
    [Serializable]
    public abstract class AttributeSchema : ISerializable
    {
        /// <summary>
        /// Returns true if the attribute's value is computed from current state (false otherwise)
        /// </summary>
        public abstract bool IsComputedValue { get; }

        /// <summary>
        /// True if the attribute may be associated with one or many values (false otherwise)
        /// </summary>
        public abstract bool IsSingleValued { get; }
        /// <summary>
        /// Gets the name of the attribute
        /// </summary>
        public virtual string Name {
            get {
                return this.SchemaAttributeType.AttributeName;
            }
        }

        /// <summary>
        /// Gets an enum for the object's friendly name and object identifier
        /// </summary>
        public abstract AttributeType SchemaAttributeType { get; }

        /// <summary>
        /// Gets the attribute's schema id guid
        /// </summary>
        public abstract Guid SchemaIdGuid { get; }

        /// <summary>
        /// An operator overload that determines if the CLR value passed in can be set by the instance
        /// </summary>
        /// <param name="value">A CLR object that would be tested for inclusion as a value of the attribute schema</param>
        /// <returns>true if the value is valid for associating with the attribute, false otherwise</returns>
        public abstract bool IsValid(Object value);

        /// <summary>
        /// Gets the Type of value that is expected by the schema object (may be null if unknown?)
        /// </summary>
        public abstract Type ValueType { get; }

        #region Protected Members & CTORS
        /// <summary>
        /// A default constructor that allows base classes to be constructed
        /// </summary>
        protected AttributeSchema() { }
        #endregion

        #region Internal and Static methods
        /// <summary>
        /// Gets a concrete AttributeSchema implementation based on an underlying DirectoryObject instance.
        /// </summary>
        /// <param name="schemaObject">The underlying DirectoryObject from which to create an AttributeSchema implementation</param>
        /// <returns></returns>
        protected internal static AttributeSchema GetAttributeSchema(DirectoryObject schemaObject)
        {
            return AttributeSchemaImpl.GetAttributeSchema(schemaObject);
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// The base class writes nothing. Only AttributeSchemaImpl stores its backing object.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion

        #region Internal AttributeSchemaImpl class
        /* 
         * A private class to encapsulate the backing DirectoryObject instance and provide a single concrete 
         * implementation of AttributeSchema
         */
        [Serializable]
        private class AttributeSchemaImpl : AttributeSchema, IDisposable, ISerializable
        {
            private DirectoryObject m_schemaObject;
            private bool m_hasDisposed;

            /// <summary>
            /// Returns true if the attribute's value is computed from current state (false otherwise)
            /// </summary>
            public override bool IsComputedValue
            {
                get
                {
                    CheckDisposed();
                    // system flag 4 marks a constructed attribute
                    return (((int)m_schemaObject.Properties[AttributeType.SystemFlags] & 4) == 4);
                }
            }
            /// <summary>
            /// True if the attribute may be associated with one or many values (false otherwise)
            /// </summary>
            public override bool IsSingleValued
            {
                get
                {
                    CheckDisposed();
                    // The unboxing cast throws when the isSingleValued value is absent or not a
                    // bool.
                    return (bool)m_schemaObject.Properties[AttributeType.IsSingleValued];
                }
            }
            /// <summary>
            /// Gets the name of the schema object (ldap display name)
            /// </summary>
            public override string Name
            {
                get
                {
                    CheckDisposed();
                    return m_schemaObject.Properties[AttributeType.LdapDisplayName].ToString();
                }
            }

            /// <summary>
            /// Gets an enum for the object's friendly name and object identifier
            /// </summary>
            public override AttributeType SchemaAttributeType
            {
                get
                {
                    CheckDisposed();
                    // The attribute is looked up by its LDAP display name, which is why Name must
                    // resolve first. An unknown name is reported as NotImplementedException
                    // instead of returning null.
                    AttributeType tmp =  this.m_schemaObject.DirectoryService.GetAttributeType(this.Name);
                    if (tmp == null)
                        throw new NotImplementedException(Resources.ERROR_NOT_IMPLEMENTED_EXCEPTION);
                    return tmp;
                }
            }
            /// <summary>
            /// Gets the attribute's schema id guid
            /// </summary>
            public override Guid SchemaIdGuid
            {
                get
                {
                    CheckDisposed();
                    return (Guid)m_schemaObject.Properties[AttributeType.SchemaIDGuid];
                }
            }
            /// <summary>
            /// Gets the Type of value that is expected by the schema object (may be null if unknown?)
            /// </summary>
            public override Type ValueType { get { return this.SchemaAttributeType.ValueType; } }
            #region Private and Friend members
            /// <summary>
            /// A default private constructor that is used by the factory method GetAttributeSchema(DirectoryObject)
            /// </summary>
            internal AttributeSchemaImpl() { }
            /// <summary>
            /// A serialization constructor
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            protected AttributeSchemaImpl(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                    throw new ArgumentNullException("info");

                // m_hasDisposed is not serialized, so a deserialized instance starts undisposed.
                m_schemaObject = (DirectoryObject)info.GetValue("AttributeSchemaImpl::m_schemaObject", typeof(DirectoryObject));
            }

            /// <summary>
            /// A helper method to determine if the object has been disposed of and throw an exception otherwise
            /// (used by internal accessors)
            /// </summary>
            protected void CheckDisposed()
            {
                if (m_hasDisposed)
                    throw new ObjectDisposedException(this.ToString());
            }
            /// <summary>
            /// Called to indicate that the object needs disposal (called by IDisposable.Dispose() !!NOT FINALIZER!!)
            /// </summary>
            /// <param name="isDisposing"></param>
            protected virtual void Dispose(bool isDisposing)
            {
                // Disposal is serialized on the instance. The backing object is disposed at most
                // once and only for an explicit Dispose, and the instance is marked disposed
                // either way.
                lock (this)
                {
                    if (!m_hasDisposed && isDisposing)
                    {
                        m_schemaObject.Dispose();
                    }
                    m_hasDisposed = true;
                }
            }

            #endregion



            #region Internal and Static methods
            /// <summary>
            /// Returns a concrete implementation of AttributeSchema
            /// </summary>
            /// <param name="schemaObject"></param>
            /// <returns></returns>
            internal static AttributeSchemaImpl GetAttributeSchema(DirectoryObject schemaObject)
            {
                // The instance takes over the passed DirectoryObject and disposes it on Dispose.
                return new AttributeSchemaImpl() { m_schemaObject = schemaObject };
            }
            #endregion

            #region Public methods
            #region IDisposable implementations

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion

            #region IsValid Method implementations

            /// <summary>
            /// An operator overload that determines if the CLR value passed in can be set by the instance
            /// </summary>
            /// <param name="value">A CLR object that would be tested for inclusion as a value of the attribute schema</param>
            /// <returns>true if the value is valid for associating with the attribute, false otherwise</returns>
            public override bool IsValid(Object value)
            {
                CheckDisposed();
                bool isValid = true;

                AttributeType type = this.m_schemaObject.DirectoryService.GetAttributeType(this.Name);
                if(type == null)
                    throw new NotImplementedException(Resources.ERROR_NOT_IMPLEMENTED_EXCEPTION);
                // The result of type.IsValid is returned as the result of this method.
                isValid = type.IsValid(value);

                return isValid;
            }

            #endregion

            #region ISerializable Members
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                    throw new ArgumentNullException("info");

                // The key must match the one read by the serialization constructor.
                info.AddValue("AttributeSchemaImpl::m_schemaObject", m_schemaObject, typeof(DirectoryObject));
            }

            #endregion
            #endregion
        }
        #endregion
    }
}
