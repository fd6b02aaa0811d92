/*
 * Builds one fixed, process-wide catalogue of attribute sets, each pairing an enum value, a
 * display name, a schema guid and a list of member attribute types. Two static dictionaries index
 * the same AttributeSet instances, one by enum value and one by guid. Both are built by Bind the
 * first time either private table property is read, and are then shared by every caller. The
 * public Get overloads hand back those shared instances or null, and Contains answers membership
 * by scanning one set's member list.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Defines a set of attributes that are grouped together by an server implementation or administrative individual
    /// </summary>
    public class AttributeSet
    {
        /// <summary>
        /// An enum of friendly names for Attribute Sets and their underlying guid
        /// </summary>
        public enum AttributeSetType
        {
            /// <summary>
            /// Something unknown and not handled by the system (such as Exchange!!!)
            /// </summary>
            Unknwon = 0,
            /// <summary>
            /// Each defined value from Unknwon through RasInformation gets exactly one entry in
            /// Bind, so Get by any defined value finds a set.
            /// </summary>
            GeneralInformation = 1,
            UserAccountRestrcitions = 2,
            UserLogon = 3,
            Membership = 4,
            PersonalInformation = 5,
            EmailInformation = 6,
            WebInformation = 7,
            PublicInformation = 8,
            RasInformation = 9

        }
        #region Private members
        /// <summary>
        /// Stays null until Bind publishes a filled table; the getters below treat null as "not
        /// built yet".
        /// </summary>
        private static Dictionary<AttributeSetType, AttributeSet> m_attributeSetTable = null;
        /// <summary>
        /// Holds the same AttributeSet instances as the enum-keyed table, keyed by each set's
        /// schema guid instead.
        /// </summary>
        private static Dictionary<Guid, AttributeSet> m_objectTypeTable = null;
        /// <summary>
        /// Serializes Bind so that only one thread fills the tables at a time.
        /// </summary>
        private static object g_lock = new object();


        private AttributeSetType m_type;
        private string m_displayName;
        private Guid m_typeGuid;
        /// <summary>
        /// Filled only inside Bind before the tables are published, so this class does not change
        /// the list afterwards.
        /// </summary>
        private List<AttributeType> m_members = new List<AttributeType>();
        #endregion Private members
        #region Properties
        /// <summary>
        /// Reading this property is what triggers the lazy build; every enum lookup goes through it
        /// rather than the field.
        /// </summary>
        private static Dictionary<AttributeSetType, AttributeSet> AttributeSetTable
        {
            get
            {
                if (m_attributeSetTable == null)
                    Bind();
                return m_attributeSetTable;
            }
        }
        /// <summary>
        /// Gets the friendly name of the AttributeSet (as found in the classSchema objects)
        /// </summary>
        public string DisplayName
        {
            get { return m_displayName; }
        }
        /// <summary>
        /// Gets an array of attribute types that belongs to the set
        /// </summary>
        public AttributeType[] Members
        {
            get
            {
                // ToArray hands out a new array, so a caller that changes it does not change the
                // set; a set with no members yields a zero-length array.
                return m_members.ToArray();
            }
        }

        /// <summary>
        /// Checked separately from the enum table, so whichever table is read first triggers Bind.
        /// </summary>
        private static Dictionary<Guid, AttributeSet> ObjectTypeTable
        {
            get
            {
                if (m_objectTypeTable == null)
                    Bind();
                return m_objectTypeTable;
            }
        }
        /// <summary>
        /// Gets the schemaIdGuid associated with the AttributeSet
        /// </summary>
        public Guid SchemaIdGuid
        {
            get { return m_typeGuid; }
        }
        /// <summary>
        /// Gets the enum of friendly AttributeSet object names
        /// </summary>
        public AttributeSetType SetType
        {
            get { return m_type; }
        }
        #endregion
        /// <summary>
        /// Creates a private default AttributeSet
        /// </summary>
        private AttributeSet()
        {

        }
        /// <summary>
        /// Binds the dictionaries to new data values (AttributeSet name and members and AttributeSet SchemaIdGuid
        /// </summary>
        private static void Bind()
        {
            // The tables are filled in locals and assigned only once complete, so a reader that
            // sees a non-null table always finds it fully filled.
            lock (g_lock)
            {
                // create dictionaries clear values
                var attributeSetTable = new Dictionary<AttributeSetType, AttributeSet>();
                var objectTypeTable = new Dictionary<Guid, AttributeSet>();

                #region Create AttributeSet: Unknown
                //                                               internal/unknown set - might contain exchange data
                AttributeSet tmp = new AttributeSet() { m_type = AttributeSetType.Unknwon, m_displayName = "--unknown--", m_typeGuid = System.Guid.Empty };
                // Dictionary.Add throws ArgumentException on a repeated key, so every set added
                // below needs an enum value and a guid that no other set uses, or Bind fails.
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: General Information
                // Members and Contains see the attribute types in the order they are added here.
                tmp = new AttributeSet() { m_type = AttributeSetType.GeneralInformation, m_displayName = "General Information", m_typeGuid = new Guid("59ba2f42-79a2-11d0-9020-00c04fc2d3cf") };
                tmp.m_members.Add(AttributeType.DisplayName);
                tmp.m_members.Add(AttributeType.ObjectSid);
                tmp.m_members.Add(AttributeType.SamAccountName);
                tmp.m_members.Add(AttributeType.Uid);
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: User Account Restrictions
                tmp = new AttributeSet() { m_type = AttributeSetType.UserAccountRestrcitions, m_displayName = "Account Restrictions", m_typeGuid = new Guid("4c164200-20c0-11d0-a768-00aa006e0529") };
                tmp.m_members.Add(AttributeType.UserAccountControl);
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: User Logon
                // No members are added to this set; the same holds for Personal, Email and Web
                // Information. For these sets Members is empty and Contains returns false for any
                // type.
                tmp = new AttributeSet() { m_type = AttributeSetType.UserLogon, m_displayName = "Logon Information", m_typeGuid = new Guid("5f202010-79a5-11d0-9020-00c04fc2d4cf") };
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: Membership
                tmp = new AttributeSet() { m_type = AttributeSetType.Membership, m_displayName = "GroupMembership", m_typeGuid = new Guid("bc0ac240-79a9-11d0-9020-00c04fc2d4cf") };
                tmp.m_members.Add(AttributeType.Member);
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: Personal Information
                tmp = new AttributeSet() { m_type = AttributeSetType.PersonalInformation, m_displayName = "Personal Information", m_typeGuid = new Guid("77b5b886-944a-11d1-aebd-0000f80367c1") };
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: Email Information
                tmp = new AttributeSet() { m_type = AttributeSetType.EmailInformation, m_displayName = "Phone and Mail Options", m_typeGuid = new Guid("e45795b2-9455-11d1-aebd-0000f80367c1") };
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: Web Information
                tmp = new AttributeSet() { m_type = AttributeSetType.WebInformation, m_displayName = "Web Information", m_typeGuid = new Guid("e45795b3-9455-11d1-aebd-0000f80367c1") };
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: Public Information
                tmp = new AttributeSet() { m_type = AttributeSetType.PublicInformation, m_displayName = "Public Information", m_typeGuid = new Guid("e48d0154-bcf8-11d1-8702-00c04fb96050") };
                tmp.m_members.Add(AttributeType.AllowedAttributes);
                tmp.m_members.Add(AttributeType.AllowedAttributesEffective);
                tmp.m_members.Add(AttributeType.AllowedChildClasses);
                tmp.m_members.Add(AttributeType.AllowedChildClassesEffective);
                tmp.m_members.Add(AttributeType.AltSecurityIdentities);
                tmp.m_members.Add(AttributeType.CommonName);
                tmp.m_members.Add(AttributeType.Description);
                tmp.m_members.Add(AttributeType.GivenName);
                tmp.m_members.Add(AttributeType.ObjectCategory);
                tmp.m_members.Add(AttributeType.ObjectClass);
                tmp.m_members.Add(AttributeType.ObjectGuid);
                tmp.m_members.Add(AttributeType.Rdn);
                tmp.m_members.Add(AttributeType.SystemFlags);
                tmp.m_members.Add(AttributeType.UserPrincipalName);
                tmp.m_members.Add(AttributeType.Description);
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                #region Create AttributeSet: RAS Information
                tmp = new AttributeSet() { m_type = AttributeSetType.RasInformation, m_displayName = "Remote Access Information", m_typeGuid = new Guid("037088f8-0ae1-11d2-b422-00a0c968f939") };
                tmp.m_members.Add(AttributeType.TokenGroups);
                attributeSetTable.Add(tmp.m_type, tmp);
                objectTypeTable.Add(tmp.m_typeGuid, tmp);
                #endregion

                // Makes the writes that filled both dictionaries visible before the references are
                // stored, so another thread that reads a non-null field also sees the entries.
                Thread.MemoryBarrier();
                // Both fields are assigned only after every set has been added, so each getter
                // either sees null and calls Bind or gets a complete table.
                m_objectTypeTable = objectTypeTable;
                m_attributeSetTable = attributeSetTable;

            }
        }
        /// <summary>
        /// Scans the member list linearly and stops at the first entry equal to the argument by ==.
        /// For example, the Membership set returns true for AttributeType.Member and false for
        /// AttributeType.ObjectSid; a set with no members always returns false.
        /// </summary>
        public bool Contains(AttributeType attributeType)
        {
            bool contains = false;

            foreach (AttributeType a in m_members)
            {
                if (a == attributeType)
                {
                    contains = true;
                    break;
                }
            }

            return contains;
        }
        /// <summary>
        /// Gets a particular AttributeSet by its friendly name
        /// </summary>
        /// <param name="attrSet"></param>
        /// <returns></returns>
        public static AttributeSet Get(AttributeSetType attrSet)
        {
            // Returns null only for a value with no entry, which can happen only for an undefined
            // value cast to the enum, such as (AttributeSetType)42. Each read of AttributeSetTable
            // repeats the null check before using the dictionary.
            if (!(AttributeSetTable.ContainsKey(attrSet)))
                return null;
            return AttributeSetTable[attrSet];
        }
        /// <summary>
        /// Gets a particular AttributeSet by its SchemaIdGuid
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public static AttributeSet Get(Guid objectType)
        {
            // Matches the exact guid given to a set in Bind. For example, the guid assigned to the
            // Account Restrictions set returns that same shared instance; any guid not listed
            // there returns null rather than throwing.
            if (!(ObjectTypeTable.ContainsKey(objectType)))
                return null;
            return ObjectTypeTable[objectType];
        }
    }
}
