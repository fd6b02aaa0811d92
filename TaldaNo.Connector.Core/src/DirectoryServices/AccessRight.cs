using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// This class is both an accumulator that holds multiple set of context for security access,
    /// and it is a container that stores query.
    /// </summary>
    [Serializable]
    internal class AccessRight
    {
        /// <summary>
        /// The four lists are parallel. Entry n is the tuple (m_rights[n], m_objectTypes[n],
        /// m_inheritedObjectTypes[n], m_scopes[n]), so every add or remove must touch all four
        /// lists at the same index.
        /// </summary>
        private List<ActiveDirectoryRights> m_rights;
        private List<Guid> m_objectTypes;
        private List<Guid> m_inheritedObjectTypes;
        private List<AccessScope> m_scopes;

        /// <summary>
        /// A set which hold list of objects to which right may apply for inheritance of security rights 
        /// </summary>
        public Guid[] InheritedObjectTypes
        {
            get { return m_inheritedObjectTypes.ToArray(); }
        }

        /// <summary>
        /// A list of objects to which right may apply
        /// </summary>
        public Guid[] ObjectTypes
        {
            get { return m_objectTypes.ToArray(); }
        }

        /// <summary>
        /// A list of Rights
        /// </summary>
        public ActiveDirectoryRights[] Rights
        {
            get { return m_rights.ToArray(); }
        }

        /// <summary>
        /// A list of Scopes to which query would apply too
        /// </summary>
        public AccessScope[] Scopes
        {
            get { return m_scopes.ToArray(); }
        }

        #region Constructors

        /// <summary>
        /// Private, so instances are built only through the static factories. Every instance starts
        /// with four empty lists.
        /// </summary>
        private AccessRight()
        {
            m_rights = new List<ActiveDirectoryRights>();
            m_objectTypes = new List<Guid>();
            m_inheritedObjectTypes = new List<Guid>();
            m_scopes = new List<AccessScope>();
        }

        /// <summary>
        /// Deserialization constructor. The key names must stay identical to those written in
        /// GetObjectData, or deserialized lists come back missing.
        /// </summary>
        protected AccessRight(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            m_rights = (List<ActiveDirectoryRights>)info.GetValue("AccessRight::m_rights", typeof(List<ActiveDirectoryRights>));
            m_objectTypes = (List<Guid>)info.GetValue("AccessRight::m_objectTypes", typeof(List<Guid>));
            m_inheritedObjectTypes = (List<Guid>)info.GetValue("AccessRight::m_inheritedObjectTypes", typeof(List<Guid>));
            m_scopes = (List<AccessScope>)info.GetValue("AccessRight::m_scopes", typeof(List<AccessScope>));
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Creates a new right that allows user to perform all action if these right set allows the action pased as parameter
        /// </summary>
        internal static AccessRight And(params AccessRight[] rights)
        {
            AccessRight result = new AccessRight();

            foreach (AccessRight right in rights)
            {
                // Throws ArgumentException if the four lists of an input differ in length. That
                // would break the index-by-index read below.
                right.ValidateArgument();

                // Each Rights, ObjectTypes, InheritedObjectTypes and Scopes access returns a fresh
                // array copy, so this loop copies all four lists on every iteration.
                for (int n = 0; n < right.Rights.Length; n++)
                {
                    // Fetch individual query allowed to be performed 
                    ActiveDirectoryRights adRight = right.Rights[n];
                    Guid objectType = right.ObjectTypes[n];
                    Guid inheritedObjectType = right.InheritedObjectTypes[n];
                    AccessScope scope = right.Scopes[n];

                    int i = result.FindIndexByObjectType(objectType, inheritedObjectType);
                    // The name is inverted here: true means no matching entry has been found yet
                    // and the tuple must still be appended.
                    bool found = true;

                    // Look any existing query that is mathcing
                    while (i >= 0)
                    {
                        // The scope check comes before the rights check. With an equal scope, the
                        // rights are ORed together. For example, ReadProperty and WriteProperty on
                        // the same attribute, type and scope become one entry holding ReadProperty
                        // | WriteProperty.
                        if (scope == result.m_scopes[i])
                        {
                            found = false;
                            result.m_rights[i] = (result.m_rights[i] | adRight);
                            break; // no need to add as it is arealy there.
                        }
                        // With an equal right but a different scope, the scopes are ORed into the
                        // existing entry instead, which treats AccessScope as a flags value.
                        if (adRight == result.m_rights[i])
                        {
                            found = false;
                            result.m_scopes[i] |= scope;
                            break; // just expand scope
                        }
                        // No merge is possible with this entry, so the search moves on to the next
                        // entry with the same object and inherited types.
                        i = result.FindIndexByObjectType(objectType, inheritedObjectType, i + 1);
                    }
                    if (found)
                    {
                        // if not there, add the new right
                        result.m_rights.Add(adRight);
                        result.m_objectTypes.Add(objectType);
                        result.m_inheritedObjectTypes.Add(inheritedObjectType);
                        result.m_scopes.Add(scope);
                    }
                }
            }

            return result;
        }

        private int CountOf(ActiveDirectoryRights right, Guid objectType, Guid inheritedObjectType, AccessScope scope)
        {
            int count = 0;

            if (0 <= Find(right, objectType, inheritedObjectType, scope))
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// Creates an instance of AccessRight that allows any user to create child object
        /// on any object
        /// </summary>
        /// <param name="childClass">Child class of a parent for right to pass this object to</param>
        /// <returns>An instance of AccessRight that allows any user to create child object of classType 
        /// childClass on any object</returns>
        public static AccessRight CreateChild(ClassType childClass)
        {
            return CreateChild(childClass, ClassType.Unknown);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to create cild of type childClass
        /// for the object passed for query
        /// </summary>
        /// <param name="childClass">Class of object which is allowed to be created by user</param>
        /// <param name="scope">All objects resides under the object passed for query or this object is the only 
        /// object where this return access right is applicatble</param>
        public static AccessRight CreateChild(ClassType childClass, AccessScope scope)
        {
            // applies to entry defaulted to all
            return CreateChild(childClass, ClassType.Unknown, scope);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to create cild of type childClass
        /// for the object passed for query
        /// </summary>
        /// <param name="childClass">Class of object which is allowed to be created by user</param>
        /// <param name="applyTo">Class of objects which would get this right to create child</param>
        public static AccessRight CreateChild(ClassType childClass, ClassType applyTo)
        {
            // Overloads that take no scope default to ThisObjectOnly.
            return CreateChild(childClass, applyTo, AccessScope.ThisObjectOnly);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to create cild of type childClass
        /// for the object passed for query if the object is applyTo type
        /// </summary>
        /// <param name="childClass">Class of object which is allowed to be created by user</param>
        /// <param name="applyTo">Class of objects which would get this right to create child</param>
        /// <param name="scope">All objects resides under the object passed for query or this object is the only 
        /// object where this return access right is applicatble</param>
        public static AccessRight CreateChild(ClassType childClass, ClassType applyTo, AccessScope scope)
        {
            return CreateChild(new ClassType[] { childClass },
                               new ClassType[] { applyTo },
                               new AccessScope[] { scope });
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to create child of type childClasses
        /// for the object passed fro query
        /// </summary>
        /// <param name="childClasses">List of classes for which user is allowed to create child</param>
        /// <param name="applyTos">List of class types of parent for which this access is valid</param>
        /// <param name="scopes">List of scopes for which this access is valid</param>
        public static AccessRight CreateChild(ClassType[] childClasses, ClassType[] applyTos, AccessScope[] scopes)
        {
            AccessRight result = new AccessRight();
            if (childClasses.Length != applyTos.Length || childClasses.Length != scopes.Length)
            {
                throw new ArgumentException("AccessQuery.CanCreateChild argument count mis-match.");
            }

            for (int n = 0; n < childClasses.Length; n++)
            {
                // Each entry stores the child class's schema GUID as the object type and the
                // applyTo class's GUID as the inherited type.
                result.m_rights.Add(ActiveDirectoryRights.CreateChild);
                result.m_objectTypes.Add(childClasses[n].SchemaGuid);
                result.m_inheritedObjectTypes.Add(applyTos[n].SchemaGuid);
                result.m_scopes.Add(scopes[n]);
            }

            return result;
        }

        /// <summary>
        /// Creates an instance of AccessRight that allows any user to delete child object
        /// on any object
        /// </summary>
        /// <param name="childClass">Child class of a parent for right to delete from this object</param>
        /// <returns>An instance of AccessRight that allows any user to delete child object of classType 
        /// childClass on any object</returns>
        public static AccessRight DeleteChild(ClassType childClass)
        {
            // in this context, child is "the object" being allowed to delete
            return DeleteChild(childClass, ClassType.Unknown);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to delete cild of type childClass
        /// for the object passed for query
        /// </summary>
        /// <param name="childClass">Class of object which is allowed to be deleted by user</param>
        /// <param name="scope">All objects resides under the object passed for query or this object is the only 
        /// object where this return access right is applicatble</param>
        public static AccessRight DeleteChild(ClassType childClass, AccessScope scope)
        {
            // applies to entry defaulted to all
            return DeleteChild(childClass, ClassType.Unknown, scope);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to delete cild of type childClass
        /// for the object passed for query
        /// </summary>
        /// <param name="childClass">Class of object which is allowed to be deleted by user</param>
        /// <param name="applyTo">Class of objects which would get this right to delete child</param>
        public static AccessRight DeleteChild(ClassType childClass, ClassType applyTo)
        {
            // Overloads that take no scope default to ThisObjectOnly.
            return DeleteChild(childClass, applyTo, AccessScope.ThisObjectOnly);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to delete cild of type childClass
        /// for the object passed for query if the object is applyTo type
        /// </summary>
        /// <param name="childClass">Class of object which is allowed to be deleted by user</param>
        /// <param name="applyTo">Class of objects which would get this right to delete child</param>
        /// <param name="scope">All objects resides under the object passed for query or this object is the only 
        /// object where this return access right is applicatble</param>
        public static AccessRight DeleteChild(ClassType childClass, ClassType applyTo, AccessScope scope)
        {
            return DeleteChild(new ClassType[] { childClass },
                               new ClassType[] { applyTo },
                               new AccessScope[] { scope });
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to delete child of type childClasses
        /// for the object passed fro query
        /// </summary>
        /// <param name="childClasses">List of classes for which user is allowed to delete child</param>
        /// <param name="applyTos">List of class types of parent for which this access is valid</param>
        /// <param name="scopes">List of scopes for which this access is valid</param>
        public static AccessRight DeleteChild(ClassType[] childClasses, ClassType[] applyTos, AccessScope[] scopes)
        {
            AccessRight result = new AccessRight();
            if (childClasses.Length != applyTos.Length || scopes.Length != childClasses.Length)
            {
                throw new ArgumentException("AccessQuery.CanDeleteChild argument count mis-match.");
            }

            for (int n = 0; n < childClasses.Length; n++)
            {
                result.m_rights.Add(ActiveDirectoryRights.DeleteChild);
                result.m_objectTypes.Add(childClasses[n].SchemaGuid);
                result.m_inheritedObjectTypes.Add(applyTos[n].SchemaGuid);
                result.m_scopes.Add(scopes[n]);
            }

            return result;
        }

        /// <summary>
        /// Create a new instance of AdccessRight that allows a user to perform a custom action.
        /// </summary>
        public static AccessRight DoCustomAction(ActiveDirectoryRights right, AccessScope scope)
        {
            return Get(right, Guid.Empty, Guid.Empty, scope);
        }

        /// <summary>
        /// Create a new instance of AdccessRight that allows a user to perform a custom action.
        /// </summary>
        public static AccessRight DoCustomAction(ActiveDirectoryRights right, ClassType applyToClass, AccessScope scope)
        {
            return Get(right, Guid.Empty, applyToClass.SchemaGuid, scope);
        }

        /// <summary>
        /// Create a new instance of AdccessRight that allows a user to perform a custom action.
        /// </summary>
        public static AccessRight DoCustomActionOnClass(ActiveDirectoryRights right, ClassType className, ClassType applyToClass, AccessScope scope)
        {
            // The class's schema GUID is used as the object type, and applyToClass gives the
            // inherited type.
            return Get(right, className.SchemaGuid, applyToClass.SchemaGuid, scope);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a curtom action on a property of a class.
        /// </summary>
        public static AccessRight DoCustomActionOnProperty(ActiveDirectoryRights right, AttributeType property, ClassType applyToClass, AccessScope scope)
        {
            // The property's schema GUID is used as the object type, so the custom right is
            // limited to that attribute.
            return Get(right, property.SchemaGuid, applyToClass.SchemaGuid, scope);
        }

        /// <summary>
        /// Value-based equality that determines if this instance is equal to a specify object.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = true;

            if (obj is AccessRight)
            {
                AccessRight right = (AccessRight)obj;

                // Ensure both accessright collection is valid.
                right.ValidateArgument();

                // Checking containment in both directions alone would let sets with duplicates
                // compare equal to shorter sets. The count check prevents this for sets of
                // different sizes.
                if (m_rights.Count == right.m_rights.Count)
                {
                    // Look for the collection of this instance in the 
                    // AccessRight paramter.

                    for (int n = 0; n < right.m_rights.Count; n++)
                    {
                        // Find demands an exact right and scope, so entries that are equivalent
                        // only after an And merge are not treated as equal.
                        if (0 > Find(right.m_rights[n], right.m_objectTypes[n], right.m_inheritedObjectTypes[n], right.m_scopes[n]))
                        {
                            result = false;
                            break;
                        }
                    }

                    // Look for the collection of the AccessRight paramter in
                    // this instance.
                    if (result)
                    {
                        for (int n = 0; n < m_rights.Count; n++)
                        {
                            if (0 > right.Find(m_rights[n], m_objectTypes[n], m_inheritedObjectTypes[n], m_scopes[n]))
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = base.Equals(obj);
            }

            return result;
        }

        /// <summary>
        /// Expands a property set into one entry per member attribute; returns an empty right
        /// if the object type is not a property set
        /// </summary>
        /// <param name="adRight">Right as per property</param>
        /// <param name="objectType">Property set</param>
        /// <param name="inheritedObjectType">Inherited object</param>
        /// <param name="scope">Scope for which these rights are applicable</param>
        /// <returns>Expanded propertyset</returns>
        internal static AccessRight ExpandPropertySet(ActiveDirectoryRights adRight, Guid objectType, Guid inheritedObjectType, AccessScope scope)
        {
            AccessRight result = new AccessRight();
            if (AccessQuery.IsGuidAPropertySet(objectType))
            {
                // The member attribute's schema GUID replaces the property set GUID as the object
                // type of each entry.
                AttributeType[] attributes = AttributeSet.Get(objectType).Members;

                ActiveDirectoryRights[] rights = new ActiveDirectoryRights[attributes.Length];
                Guid[] objectTypes = new Guid[attributes.Length];
                Guid[] inheritedObjectTypes = new Guid[attributes.Length];
                AccessScope[] scopes = new AccessScope[attributes.Length];
                for (int n = 0; n < attributes.Length; n++)
                {
                    // Expand the group into individual entries
                    rights[n] = adRight;
                    objectTypes[n] = attributes[n].SchemaGuid;
                    inheritedObjectTypes[n] = inheritedObjectType;
                    scopes[n] = scope;
                }
                result.m_rights.AddRange(rights);
                result.m_objectTypes.AddRange(objectTypes);
                result.m_inheritedObjectTypes.AddRange(inheritedObjectTypes);
                result.m_scopes.AddRange(scopes);
            }
            return result;
        }

        /// <summary>
        /// Create a new instance of AdccessRight that extended right.
        /// </summary>
        public static AccessRight ExtendedRightOn(ExtendedRight right, AccessScope scope)
        {
            // The extended right's GUID is stored as the object type, paired with the
            // ExtendedRight flag.
            return Get(ActiveDirectoryRights.ExtendedRight, right.Guid, Guid.Empty, scope);
        }

        #region Find Members
        private int Find(ActiveDirectoryRights right, Guid objectType, Guid inheritedObjectType, AccessScope scope)
        {
            return this.Find(right, objectType, inheritedObjectType, scope, 0);
        }

        /// <summary>
        /// Walks the entries whose object type and inherited type match, and stops at the first one
        /// whose right and scope also match exactly. The result is that index, or -1 when no such
        /// entry exists.
        /// </summary>
        private int Find(ActiveDirectoryRights right, Guid objectType, Guid inheritedObjectType, AccessScope scope, int startIndex)
        {
            int i = startIndex;

            for (; 0 <= i; i++)
            {
                // When the types match but the right or scope differs, the loop's i++ resumes the
                // search just past this entry. A -1 from the lookup ends the loop through the 0 <=
                // i condition.
                i = this.FindIndexByObjectType(objectType, inheritedObjectType, i);

                // Right and scope are compared for exact equality, so an entry whose flags merely
                // include the requested ones does not count as found.
                if (0 > i || ((m_rights[i] == right) && (m_scopes[i] == scope)))
                {
                    break;
                }
            }

            return i;
        }

        private int FindIndexByObjectType(Guid objectType, Guid inheritedObjectType)
        {
            return this.FindIndexByObjectType(objectType, inheritedObjectType, 0);
        }

        /// <summary>
        /// Returns the first index at or after startIndex where both the object type and the
        /// inherited object type match, or -1 if there is none. The two lists are searched
        /// separately. When the hits disagree, the search restarts from the larger index, because
        /// no earlier index can match both. For example, an object type hit at 2 and an inherited
        /// type hit at 5 restart the search at 5.
        /// </summary>
        private int FindIndexByObjectType(Guid objectType, Guid inheritedObjectType, int startIndex)
        {
            int i = startIndex;

            while (0 <= i)
            {
                int schemaIndex = m_objectTypes.FindIndex(i, delegate(Guid p)
                {
                    return objectType.Equals(p);
                });

                int inheritedIndex = m_inheritedObjectTypes.FindIndex(i, delegate(Guid p)
                {
                    return inheritedObjectType.Equals(p);
                });

                // If either value is absent from startIndex onward, no entry can hold both, so the
                // search ends with -1.
                if (0 > schemaIndex || 0 > inheritedIndex)
                {
                    i = -1;
                }
                else if (schemaIndex != inheritedIndex)
                {
                    // The loop always moves forward: the larger hit is at least i, and on the next
                    // pass the searches start there. When the two hits become equal, that index
                    // matches both.
                    i = Math.Max(schemaIndex, inheritedIndex);
                }
                else
                {
                    i = schemaIndex;
                    break;
                }
            }

            return i;
        }
        #endregion

        /// <summary>
        /// Create a new instance of AdccessRight that allows a user to perform Generic Read action.
        /// </summary>
        public static AccessRight GenericRead(AccessScope scope)
        {
            return Get(ActiveDirectoryRights.GenericRead, Guid.Empty, Guid.Empty, scope);
        }

        /// <summary>
        /// Factory method to create the instance of <see cref="AccessRight"/> used
        /// by other methods as constructor.
        /// </summary>
        /// <param name="right">Rights enum to return.</param>
        /// <param name="objectType">Object tyoe to represent.</param>
        /// <param name="inheritedType">Right be inherited by objects.</param>
        /// <param name="scope">Applicatble scope.</param>
        /// <returns>An new instance of AccessRight with specified parameters.</returns>
        internal static AccessRight Get(ActiveDirectoryRights right, Guid objectType, Guid inheritedType, AccessScope scope)
        {
            return new AccessRight
            {
                m_rights = { right },
                m_objectTypes = { objectType },
                m_inheritedObjectTypes = { inheritedType },
                m_scopes = { scope },
            };
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>An integer representing the hashcode</returns>
        public override int GetHashCode()
        {
            long result = 0;

            // The value is ~(-1 << 29), which is 2^29 - 1 = 536870911. Sets with more entries than
            // that hash to zero.
            const long maxValue = (long)~(-1 << 29);

            if (Rights.Length <= maxValue)
            {
                foreach (Guid guid in ObjectTypes)
                {
                    result += guid.GetHashCode();
                }

                foreach (Guid guid in InheritedObjectTypes)
                {
                    result += guid.GetHashCode();
                }

                foreach (ActiveDirectoryRights right in Rights)
                {
                    result += right.GetHashCode();
                }

                foreach (AccessScope scope in Scopes)
                {
                    result += scope.GetHashCode();
                }
            }

            // This cast keeps the low 32 bits, so overflow wraps rather than throwing.
            return (int)result;
        }

        #region ISerializable Members
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The key strings are read back by the serialization constructor. Renaming them breaks
            // previously serialized data.
            info.AddValue("AccessRight::m_rights", m_rights, m_rights.GetType());
            info.AddValue("AccessRight::m_objectTypes", m_objectTypes, m_objectTypes.GetType());
            info.AddValue("AccessRight::m_inheritedObjectTypes", m_inheritedObjectTypes, m_inheritedObjectTypes.GetType());
            info.AddValue("AccessRight::m_scopes", m_scopes, m_scopes.GetType());
        }

        #endregion

        #region ReadProperty Methods
        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        public static AccessRight ReadProperty(AttributeType property)
        {
            return ReadProperty(property, ClassType.Unknown);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        public static AccessRight ReadProperty(AttributeType property, AccessScope scope)
        {
            return ReadProperty(property, ClassType.Unknown, scope);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="applyTo">Types of object for which this access right applies</param> 
        public static AccessRight ReadProperty(AttributeType property, ClassType applyTo)
        {
            // Overloads that take no scope default to ThisObjectOnly.
            return ReadProperty(property, applyTo, AccessScope.ThisObjectOnly);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="applyTo">Types of object for which this access right applies</param>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        public static AccessRight ReadProperty(AttributeType property, ClassType applyTo, AccessScope scope)
        {
            return ReadProperty(new AttributeType[] { property }, new ClassType[] { applyTo }, new AccessScope[] { scope });
        }  

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read properties property along 
        /// with corresponding scope and applyTo.
        /// </summary>
        /// <param name="properties">List of propeties</param>
        /// <param name="applyTos">List of class types of objects of for which this right applies</param>
        /// <param name="scopes">List of scopes of objects for which these properties applies</param>        
        /// <returns>An instance of access right that allows user to read properties with corresponding
        /// applyTo and scope</returns>
        public static AccessRight ReadProperty(AttributeType[] properties, ClassType[] applyTos, AccessScope[] scopes)
        {
            AccessRight result = new AccessRight();
            if (properties.Length != applyTos.Length || properties.Length != scopes.Length)
            {
                throw new ArgumentException("AccessQuery.CanReadProperty argument count mis-match.");
            }

            for (int n = 0; n < properties.Length; n++)
            {
                result.m_rights.Add(ActiveDirectoryRights.ReadProperty);
                result.m_objectTypes.Add(properties[n].SchemaGuid);
                result.m_inheritedObjectTypes.Add(applyTos[n].SchemaGuid);
                result.m_scopes.Add(scopes[n]);
            }

            return result;
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read properties along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="properties">List of properties for access right</param>
        /// <param name="applyTo">Types of objects for which this access right applies</param>
        /// <returns>An instance of access right that allows user to read properties</returns>         
        public static AccessRight ReadPropertyOf(ClassType applyTo, params AttributeType[] properties)
        {
            ClassType[] applyTos = new ClassType[properties.Length];
            AccessScope[] scopes = new AccessScope[properties.Length];

            for (int n = 0; n < properties.Length; n++)
            {
                applyTos[n] = applyTo;
                scopes[n] = AccessScope.All;
            }

            return ReadProperty(properties, applyTos, scopes);
        }
        #endregion

        #region ReadPropertySet Methods
        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read PropertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        public static AccessRight ReadPropertySet(AttributeSet.AttributeSetType propertySet)
        {
            return ReadPropertySet(propertySet, ClassType.Unknown);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read PropertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        public static AccessRight ReadPropertySet(AttributeSet.AttributeSetType propertySet, AccessScope scope)
        {
            return ReadPropertySet(propertySet, ClassType.Unknown, scope);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read PropertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="applyTo">Types of object for which this access right applies</param> 
        public static AccessRight ReadPropertySet(AttributeSet.AttributeSetType propertySet, ClassType applyTo)
        {
            // Overloads that take no scope default to ThisObjectOnly.
            return ReadPropertySet(propertySet, applyTo, AccessScope.ThisObjectOnly);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read PropertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="applyTo">Types of object for which this access right applies</param>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        public static AccessRight ReadPropertySet(AttributeSet.AttributeSetType propertySet, ClassType applyTo, AccessScope scope)
        {
            return ReadPropertySet(new AttributeSet.AttributeSetType[] { propertySet }, new ClassType[] { applyTo }, new AccessScope[] { scope });
        }  

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read propertySets along 
        /// with corresponding scope and applyTo.
        /// </summary>
        /// <param name="propertySets">List of propeties</param>
        /// <param name="applyTos">List of class types of objects of for which this right applies</param>
        /// <param name="scopes">List of scopes of objects for which these propertySets applies</param>        
        /// <returns>An instance of access right that allows user to read propertySets with corresponding
        /// applyTo and scope</returns>
        public static AccessRight ReadPropertySet(AttributeSet.AttributeSetType[] propertySets, ClassType[] applyTos, AccessScope[] scopes)
        {
            AccessRight result = new AccessRight();
            if (propertySets.Length != applyTos.Length || propertySets.Length != scopes.Length)
            {
                throw new ArgumentException("AccessQuery.CanReadProperty argument count mis-match.");
            }

            for (int n = 0; n < propertySets.Length; n++)
            {
                result.m_rights.Add(ActiveDirectoryRights.ReadProperty);
                result.m_objectTypes.Add(AttributeSet.Get(propertySets[n]).SchemaIdGuid);
                result.m_inheritedObjectTypes.Add(applyTos[n].SchemaGuid);
                result.m_scopes.Add(scopes[n]);
            }

            return result;
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to read propertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="propertySets">List of propertySets for access right</param>
        /// <param name="applyTo">Types of objects for which this access right applies</param>
        /// <returns>An instance of access right that allows user to read propertySets</returns>         
        public static AccessRight ReadPropertySetOf(ClassType applyTo, params AttributeSet.AttributeSetType[] propertySets)
        {
            ClassType[] applyTos = new ClassType[propertySets.Length];
            AccessScope[] scopes = new AccessScope[propertySets.Length];

            for (int n = 0; n < propertySets.Length; n++)
            {
                applyTos[n] = applyTo;
                scopes[n] = AccessScope.All;
            }

            return ReadPropertySet(propertySets, applyTos, scopes);
        }
        #endregion

        /// <summary>
        /// Enforces the parallel-list rule and throws ArgumentException on any length mismatch. An
        /// empty set passes.
        /// </summary>
        private void ValidateArgument()
        {
            if (m_rights.Count != m_objectTypes.Count)
            {
                throw new ArgumentException("AccessRight argument are not matching");
            }
            if (m_rights.Count != m_inheritedObjectTypes.Count)
            {
                throw new ArgumentException("AccessRight argument are not matching");
            }
            if (m_rights.Count != m_scopes.Count)
            {
                throw new ArgumentException("AccessRight argument are not matching");
            }
            if (m_scopes.Count != m_scopes.Count)
            {
                throw new ArgumentException("AccessRight argument are not matching");
            }
        }

        /// <summary>
        /// Create a new instance of <see cref="AccessRight"/> that allows
        /// a validated write to a property
        /// </summary>
        /// <param name="property">Property</param>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        /// <returns>New instance of <see cref="AccessRight"/></returns>
        public static AccessRight ValidatedWriteProperty(AttributeType property, AccessScope scope)
        {
            // A validated write is expressed as the Self right on the property's schema GUID,
            // applying to ClassType.Unknown.
            return DoCustomActionOnProperty(ActiveDirectoryRights.Self, property, ClassType.Unknown, scope);
        }

        #region WriteProperty Methods
        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="property">Property</param>
        public static AccessRight WriteProperty(AttributeType property)
        {
            return WriteProperty(property, ClassType.Unknown);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="property">Property</param>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        public static AccessRight WriteProperty(AttributeType property, AccessScope scope)
        {
            return WriteProperty(property, ClassType.Unknown, scope);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="property">Property</param>
        /// <param name="applyTo">Classes to which this right is granted</param> 
        public static AccessRight WriteProperty(AttributeType property, ClassType applyTo)
        {
            // Overloads that take no scope default to ThisObjectOnly.
            return WriteProperty(property, applyTo, AccessScope.ThisObjectOnly);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="property">Property</param>
        /// <param name="applyTo">Classes to which this right is granted</param>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        public static AccessRight WriteProperty(AttributeType property, ClassType applyTo, AccessScope scope)
        {
            return WriteProperty(new AttributeType[] { property }, new ClassType[] { applyTo }, new AccessScope[] { scope });
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write properties property along 
        /// with corresponding scope and applyTo.
        /// </summary>
        /// <param name="properties">List of propeties</param>
        /// <param name="applyTos">List of class types of objects of for which this right applies</param>
        /// <param name="scopes">List of scopes of objects for which these properties applies</param>        
        /// <returns>An instance of access right that allows user to write properties with corresponding
        /// applyTo and scope</returns>
        public static AccessRight WriteProperty(AttributeType[] properties, ClassType[] applyTos, AccessScope[] scopes)
        {
            AccessRight result = new AccessRight();
            if (properties.Length != applyTos.Length || properties.Length != scopes.Length)
            {
                throw new ArgumentException("AccessQuery.CanWriteProperty argument count mis-match.");
            }

            for (int n = 0; n < properties.Length; n++)
            {
                AccessScope scope = scopes[n];

                result.m_rights.Add(ActiveDirectoryRights.WriteProperty);
                result.m_objectTypes.Add(properties[n].SchemaGuid);
                result.m_inheritedObjectTypes.Add(applyTos[n].SchemaGuid);
                result.m_scopes.Add(scope);
            }

            return result;
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write Property along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="properties">List of properties for access right</param>
        /// <param name="applyTo">Types of objects for which this access right applies</param>
        /// <returns>An instance of access right that allows user to write properties</returns>         
        public static AccessRight WritePropertyOf(ClassType applyTo, params AttributeType[] properties)
        {
            ClassType[] applyTos = new ClassType[properties.Length];
            AccessScope[] scopes = new AccessScope[properties.Length];

            for (int n = 0; n < properties.Length; n++)
            {
                applyTos[n] = applyTo;
                scopes[n] = AccessScope.All;
            }

            return WriteProperty(properties, applyTos, scopes);
        }
        #endregion

        #region WritePropertySet Methods
        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write PropertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        public static AccessRight WritePropertySet(AttributeSet.AttributeSetType propertySet)
        {
            return WritePropertySet(propertySet, ClassType.Unknown);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write PropertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        public static AccessRight WritePropertySet(AttributeSet.AttributeSetType propertySet, AccessScope scope)
        {
            return WritePropertySet(propertySet, ClassType.Unknown, scope);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write PropertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="applyTo">Types of object for which this access right applies</param> 
        public static AccessRight WritePropertySet(AttributeSet.AttributeSetType propertySet, ClassType applyTo)
        {
            // Overloads that take no scope default to ThisObjectOnly.
            return WritePropertySet(propertySet, applyTo, AccessScope.ThisObjectOnly);
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write PropertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="applyTo">Types of object for which this access right applies</param>
        /// <param name="scope">Scope of objects for which this access right applies</param>
        public static AccessRight WritePropertySet(AttributeSet.AttributeSetType propertySet, ClassType applyTo, AccessScope scope)
        {
            return WritePropertySet(new AttributeSet.AttributeSetType[] { propertySet }, 
                                                                        new ClassType[] { applyTo }, 
                                                                        new AccessScope[] { scope });
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write propertySets along 
        /// with corresponding scope and applyTo.
        /// </summary>
        /// <param name="propertySets">List of propeties</param>
        /// <param name="applyTos">List of class types of objects of for which this right applies</param>
        /// <param name="scopes">List of scopes of objects for which these propertySets applies</param>        
        /// <returns>An instance of access right that allows user to write propertySets with corresponding
        /// applyTo and scope</returns>
        public static AccessRight WritePropertySet(AttributeSet.AttributeSetType[] propertySets, ClassType[] applyTos, AccessScope[] scopes)
        {
            AccessRight result = new AccessRight();
            if (propertySets.Length != applyTos.Length || propertySets.Length != scopes.Length)
            {
                throw new ArgumentException("AccessQuery.CanReadProperty argument count mis-match.");
            }

            for (int n = 0; n < propertySets.Length; n++)
            {
                result.m_rights.Add(ActiveDirectoryRights.WriteProperty);
                result.m_objectTypes.Add(AttributeSet.Get(propertySets[n]).SchemaIdGuid);
                result.m_inheritedObjectTypes.Add(applyTos[n].SchemaGuid);
                result.m_scopes.Add(scopes[n]);
            }

            return result;
        }

        /// <summary>
        /// Create a new instance of AccessRight that allows a user to write propertySet along 
        /// with other classes the user has the same privilege to.
        /// </summary>
        /// <param name="propertySets">List of propertySets for access right</param>
        /// <param name="applyTo">Types of objects for which this access right applies</param>
        /// <returns>An instance of access right that allows user to write propertySets</returns>         
        public static AccessRight WritePropertySetOf(ClassType applyTo, params AttributeSet.AttributeSetType[] propertySets)
        {
            ClassType[] applyTos = new ClassType[propertySets.Length];
            AccessScope[] scopes = new AccessScope[propertySets.Length];

            for (int n = 0; n < propertySets.Length; n++)
            {
                applyTos[n] = applyTo;
                scopes[n] = AccessScope.All;
            }

            return WritePropertySet(propertySets, applyTos, scopes);
        }
        #endregion

        #endregion
    }
}
