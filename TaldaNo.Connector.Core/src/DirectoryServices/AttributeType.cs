/*
 * Builds a fixed catalogue of directory attribute descriptors. Each descriptor records an LDAP
 * attribute name, a schema GUID, the CLR type its values are presented as, the raw type they
 * arrive in, whether the directory computes the value, and an optional validity check. The static
 * constructor creates each descriptor once and files it in two static tables: one keyed by name
 * without regard to case, and one keyed by schema GUID for entries that have a GUID. Static
 * properties and the internal Get overloads hand out those shared instances, and equality, hashing
 * and ToString all go through the attribute name. Descriptors serialize through ISerializable as
 * name, GUID string, value type, computed flag and validity delegate.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Text;


namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// The ISerializable contract makes the formatter call GetObjectData when writing and the
    /// protected (SerializationInfo, StreamingContext) constructor when reading, instead of copying
    /// fields itself. Both methods must use the same key strings, or deserialization throws
    /// SerializationException for the missing key.
    /// </summary>
    [Serializable]
    public class AttributeType : ISerializable
    {
        #region Member Fields
        #region FIELDS - CONSTANTS (private)
        /// <summary>
        /// Name of the special entry returned by the Unknown property. It begins with a hyphen,
        /// which an LDAP attribute descriptor may not, so it cannot collide with a real attribute
        /// name in the case-insensitive name table.
        /// </summary>
        private const string ATTR_UNKNOWN = "--unknown--";
        /// <summary>
        /// dNSHostName sits with the server-level names but is registered with a real schema GUID.
        /// Unlike the ten constants that follow, it can therefore also be found through Get(Guid).
        /// </summary>
        private const string ATTR_DNS_HOSTNAME = "dNSHostName";
        /// <summary>
        /// From here through highestCommittedUSN, the static constructor registers each entry with
        /// Guid.Empty and adds it to the name table only, so these ten can be reached by name or by
        /// property but never by schema GUID.
        /// </summary>
        private const string ATTR_DS_SERVICE_NAME = "dsServiceName";
        private const string ATTR_DEFAULT_NAMING_CONTEXT = "defaultNamingContext";
        private const string ATTR_ROOT_DOMAIN_NAMING_CONTEXT = "rootDomainNamingContext";
        private const string ATTR_CONFIG_NAMING_CONTEXT = "configurationNamingContext";
        private const string ATTR_SCHEMA_NAMING_CONTEXT = "schemaNamingContext";
        private const string ATTR_NAMING_CONTEXTS = "namingContexts";
        private const string ATTR_FOREST_FUNC = "forestFunctionality";
        private const string ATTR_IS_GC_READY = "isGlobalCatalogReady";
        private const string ATTR_CURRENT_TIME = "currentTime";
        private const string ATTR_HIGHEST_COMMITTED_USN = "highestCommittedUSN";
        /// <summary>
        /// The entry behind the Rdn property. Its attribute name is "name", not "rdn", and it is
        /// the one entry in the catalogue given a validity delegate.
        /// </summary>
        private const string ATTR_NAME = "name";
        /// <summary>
        /// Registered with m_isComputed set to true, so IsComputedValue reports it as a value the
        /// directory computes rather than one stored on the object.
        /// </summary>
        private const string ATTR_CANONICAL_NAME = "canonicalName";
        private const string ATTR_CN = "cn";
        private const string ATTR_OU = "ou";
        /// <summary>
        /// Registered with DistinguishedName as its value type and string as its native type, the
        /// same pairing used by manager, managedBy, nCName and the naming-context entries.
        /// </summary>
        private const string ATTR_DN = "distinguishedName";
        /// <summary>
        /// The misspelled identifier does not affect the registered string "description", which is
        /// what the name table and AttributeName hold. Use the constant as it stands when adding
        /// references.
        /// </summary>
        private const string ATTR_DESCIPTION = "description";
        private const string ATTR_DISPLAY_NAME = "displayName";
        /// <summary>
        /// Registered as a plain string, not as DistinguishedName, so ValueType for objectCategory
        /// differs from the DN-typed entries.
        /// </summary>
        private const string ATTR_OBJ_CATEGORY = "objectCategory";
        /// <summary>
        /// Its value type is ClassType[] while its native type is string[], so each class name
        /// arrives as a string.
        /// </summary>
        private const string ATTR_OBJ_CLASS = "objectClass";
        /// <summary>
        /// The objectGUID and objectSid entries arrive as byte[] and are presented as Guid and
        /// SecurityIdentifier respectively.
        /// </summary>
        private const string ATTR_OBJ_GUID = "objectGUID";
        private const string ATTR_OBJ_SID = "objectSid";
        private const string ATTR_SID_HISTORY = "sIDHistory";
        private const string ATTR_SYS_FLAGS = "systemFlags";
        /// <summary>
        /// The four allowed* constants are registered as computed, and their value types are arrays
        /// of AttributeType or ClassType over a native string[].
        /// </summary>
        private const string ATTR_ALLOWED_ATTR = "allowedAttributes";
        private const string ATTR_ALLOWED_ATTR_EFFECTIVE = "allowedAttributesEffective";
        private const string ATTR_ALLOWED_CLASS = "allowedChildClasses";
        private const string ATTR_ALLOWED_CLASS_EFFECTIVE = "allowedChildClassesEffective";
        /// <summary>
        /// createTimeStamp and whenCreated are both registered as computed DateTime values, with
        /// DateTime as the native type too.
        /// </summary>
        private const string ATTR_CREATE_TIMESTAMP = "createTimeStamp";
        private const string ATTR_WHEN_CREATED = "whenCreated";
        private const string ATTR_MASTERED_BY = "masteredBy";
        private const string ATTR_ADMIN_DESCRIPTION = "adminDescription";
        private const string ATTR_WWW_HOME_PAGE = "wWWHomePage";
        /// <summary>
        /// The two USN constants map to Int64 for both value and native type and are flagged
        /// computed.
        /// </summary>
        private const string ATTR_USN_CHANGED = "uSNChanged";
        private const string ATTR_USN_CREATED = "uSNCreated";
        /// <summary>
        /// Registered as computed even though its type pairing (DistinguishedName[] over string[])
        /// matches stored DN lists such as member.
        /// </summary>
        private const string ATTR_MANAGED_OBJECTS = "managedObjects";
        /// <summary>
        /// The schema-description constants from lDAPDisplayName to systemAuxiliaryClass describe
        /// attributeSchema and classSchema fields. Their value types point back at AttributeType or
        /// ClassType.
        /// </summary>
        private const string ATTR_LDAP_DISPLAY_NAME = "lDAPDisplayName";
        private const string ATTR_RDN_ATT_ID = "rDNAttID";
        private const string ATTR_MAY_CONTAIN = "mayContain";
        private const string ATTR_SYS_MAY_CONTAIN = "systemMayContain";
        private const string ATTR_MUST_CONTAIN = "mustContain";
        private const string ATTR_SYS_MUST_CONTAIN = "systemMustContain";
        private const string ATTR_AUX_CLASS = "auxiliaryClass";
        private const string ATTR_SYS_AUX_CLASS = "systemAuxiliaryClass";
        /// <summary>
        /// The descriptor for the schemaIDGUID attribute itself. Keep it distinct from the
        /// SchemaGuid instance property, which is the GUID key of any given descriptor.
        /// </summary>
        private const string ATTR_SCHEMA_ID_GUID = "schemaIDGUID";
        private const string ATTR_IS_SINGLE_VALUE = "isSingleValued";
        private const string ATTR_SUBCLASS_OF = "subClassOf";
        private const string ATTR_DEFAULT_SD = "defaultSecurityDescriptor";
        private const string ATTR_DS_UI_ADMIN_NOTIFICATION = "dSUIAdminNotification";
        private const string ATTR_ADMIN_PROPERTY_PAGES = "adminPropertyPages";
        /// <summary>
        /// Domain and trust constants from dnsRoot to securityIdentifier. Most are registered as
        /// int or string; nCName is DN-typed and securityIdentifier is SID-typed.
        /// </summary>
        private const string ATTR_DNS_ROOT = "dnsRoot";
        private const string ATTR_NCNAME = "nCName";
        private const string ATTR_NETBIOS_NAME = "nETBIOSName";
        private const string ATTR_TRUST_PARENT = "trustParent";
        private const string ATTR_OPTIONS = "options";
        private const string ATTR_TRUST_ATTR = "trustAttributes";
        private const string ATTR_TRUST_TYPE = "trustType";
        private const string ATTR_TRUST_PARTNER = "trustPartner";
        private const string ATTR_TRUST_DIRECTION = "trustDirection";
        private const string ATTR_SECURITY_IDENTIFIER = "securityIdentifier";
        private const string ATTR_DC = "dc";
        /// <summary>
        /// The hyphen inside this name is an ordinary character for the dictionary, so
        /// Get("msds-behavior-version") finds it through the case-insensitive comparer.
        /// </summary>
        private const string ATTR_MSDS_BEHAVIOR_VER = "msDS-Behavior-Version";
        private const string ATTR_NT_MIXED_DOMAIN = "nTMixedDomain";
        private const string ATTR_FSMO_ROLE_OWNER = "fSMORoleOwner";
        /// <summary>
        /// Password and lockout policy constants. Counts and flags are registered as int, and the
        /// observation window as Int64.
        /// </summary>
        private const string ATTR_PWD_HISTORY_LENGTH = "pwdHistoryLength";
        /// <summary>
        /// The transposed letters in the identifier do not affect the registered string
        /// "minPwdLength".
        /// </summary>
        private const string ATTR_MIN_PWD_LEGNTH = "minPwdLength";
        private const string ATTR_LOCKOUT_THRESHOLD = "lockoutThreshold";
        private const string ATTR_LOCKOUT_OBSERVATION_WINDOW = "lockOutObservationWindow";
        private const string ATTR_PWD_PROPERTIES = "pwdProperties";
        private const string ATTR_GIVEN_NAME = "givenName";
        private const string ATTR_HOME_PHONE = "homePhone";
        private const string ATTR_LOCATION = "location";
        private const string ATTR_EMPLOYEE_ID = "employeeId";
        private const string ATTR_DEPARTMENT = "department";
        private const string ATTR_INITIALS = "initials";
        private const string ATTR_SN = "sn";
        private const string ATTR_PRIMARY_GROUP_ID = "primaryGroupID";
        /// <summary>
        /// Unix-style account constants. uid is registered as string[] (multi-valued), the two
        /// numbers as int, and the rest as single strings.
        /// </summary>
        private const string ATTR_UID = "uid";
        private const string ATTR_UIDNUMBER = "uidNumber";
        private const string ATTR_GIDNUMBER = "gidNumber";
        private const string ATTR_LOGIN_SHELL = "loginShell";
        private const string ATTR_GECOS = "gecos";
        private const string ATTR_UNIX_HOME_DIR = "unixHomeDirectory";
        private const string ATTR_UNIX_USER_PW = "unixUserPassword";
        /// <summary>
        /// Registered with a value type of UserAccountControl over a native int, so the raw flags
        /// integer is paired with a dedicated CLR type.
        /// </summary>
        private const string ATTR_USER_ACC_CONTROL = "userAccountControl";
        /// <summary>
        /// The identifier spelling differs from the registered string "userPrincipalName"; lookups
        /// and AttributeName use the string value only.
        /// </summary>
        private const string ATTR_USER_PRINCIPLE_NAME = "userPrincipalName";
        private const string ATTR_PWD_LAST_SET = "pwdLastSet";
        /// <summary>
        /// The three token-group constants are registered as computed arrays of SecurityIdentifier
        /// over byte[][], one byte array per SID.
        /// </summary>
        private const string ATTR_TOKEN_GROUP = "tokenGroups";
        private const string ATTR_TGGAU = "tokenGroupsGlobalAndUniversal";
        private const string ATTR_TGNoGCAcceptable = "tokenGroupsNoGCAcceptable";
        private const string ATTR_ALT_SECURITY_ID = "altSecurityIdentities";
        private const string ATTR_SAM_ACC_NAME = "sAMAccountName";
        private const string ATTR_MAIL = "mail";
        /// <summary>
        /// Services-for-Unix constants registered alongside the plain Unix ones: numbers are int,
        /// names and paths are string.
        /// </summary>
        private const string ATTR_SFU30_UIDNUMBER = "msSFU30UidNumber";
        private const string ATTR_SFU30_NAME = "msSFU30Name";
        private const string ATTR_SFU30_LOGIN_SHELL = "msSFU30LoginShell";
        private const string ATTR_SFU30_HOME_DIR = "msSFU30HomeDirectory";
        private const string ATTR_SFU30_GIDNUMBER = "msSFU30GidNumber";
        private const string ATTR_SFU30_NIS_DOMAIN = "msSFU30NisDomain";
        private const string ATTR_SFU30_PW = "msSFU30Password";
        private const string ATTR_SFU30_GECOS = "msSFU30Gecos";
        private const string ATTR_SERVICE_PRINCIPAL_NAME = "servicePrincipalName";
        /// <summary>
        /// lastLogonTimestamp, accountExpires and the lockout and age values that follow are
        /// registered as Int64 for both value and native type. No DateTime conversion is recorded
        /// for them.
        /// </summary>
        private const string ATTR_LAST_LOGON_TIMESTAMP = "lastLogonTimestamp";
        private const string ATTR_ACCOUNT_EXPIRES = "accountExpires";
        private const string ATTR_LOCKOUT_DURATION = "lockoutDuration";
        private const string ATTR_LOCKOUT_TIME = "lockoutTime";
        private const string ATTR_MIN_PWD_AGE = "minPwdAge";
        private const string ATTR_MAX_PWD_AGE = "maxPwdAge";
        private const string ATTR_PHYSICAL_DELIVERY_OFFICE_NAME = "physicalDeliveryOfficeName";
        /// <summary>
        /// Stored with a capital first letter, so AttributeName returns "TelephoneNumber" exactly.
        /// Name lookups still ignore case, so Get("telephoneNumber") returns this entry.
        /// </summary>
        private const string ATTR_TELEPHONE_NUMBER = "TelephoneNumber";
        /// <summary>
        /// Also capitalised; as with TelephoneNumber, AttributeName keeps this casing and Equals
        /// compares it case-sensitively.
        /// </summary>
        private const string ATTR_OTHER_TELEPHONE = "OtherTelephone";
        private const string ATTR_URL = "url";
        private const string ATTR_STREET_ADDRESS = "streetAddress";
        private const string ATTR_POST_OFFICE_BOX = "postOfficeBox";
        /// <summary>
        /// "l", "st" and "co" are the short attribute names behind the Locality, State and Country
        /// properties.
        /// </summary>
        private const string ATTR_LOCALITY = "l";
        private const string ATTR_STATE = "st";
        private const string ATTR_POSTAL_CODE = "postalCode";
        private const string ATTR_COUNTRY = "co";
        private const string ATTR_OTHER_HOME_PHONE = "otherHomePhone";
        private const string ATTR_PAGER = "pager";
        private const string ATTR_OTHER_PAGER = "otherPager";
        private const string ATTR_MOBILE = "mobile";
        private const string ATTR_OTHER_MOBILE = "otherMobile";
        /// <summary>
        /// Each single-valued phone or fax constant here is paired with an "other" constant that
        /// the static constructor registers as string[].
        /// </summary>
        private const string ATTR_FACSIMILE_TELE_NO = "facsimileTelephoneNumber";
        private const string ATTR_OTHER_FACSIMILE_TELE_NO = "otherFacsimileTelephoneNumber";
        private const string ATTR_IP_PHONE = "ipPhone";
        private const string ATTR_OTHER_IP_PHONE = "otherIpPhone";
        private const string ATTR_TITLE = "title";
        private const string ATTR_COMPANY = "company";
        private const string ATTR_MANAGER = "manager";
        private const string ATTR_DIRECT_REPORTS = "directReports";
        private const string ATTR_PROFILE_PATH = "profilePath";
        private const string ATTR_SCRIPT_PATH = "scriptPath";
        private const string ATTR_HOME_DIR = "homeDirectory";
        private const string ATTR_HOME_DRIVE = "homeDrive";
        /// <summary>
        /// Remote-access constants. The dial-in flag is Boolean, the service type and framed
        /// address are int, and the framed route is string[].
        /// </summary>
        private const string ATTR_MSNP_ALLOW_DIALIN = "msNPAllowDialin";
        private const string ATTR_MSNP_CALLING_STATION_ID = "msNPCallingStationID";
        private const string ATTR_MS_RADIUS_SERVICE_TYPE = "msRADIUSServiceType";
        private const string ATTR_MS_RADIUS_CALLBACK_NUMBER = "msRadiusCallbackNumber";
        private const string ATTR_MS_RADIUS_FRAMED_IP_ADDRESS = "msRadiusFramedIPAddress";
        private const string ATTR_MS_RADIUS_FRAMED_ROUTE = "msRADIUSFramedRoute";
        /// <summary>
        /// Registered with a value type of GroupType over a native int, the same raw-int-to-typed
        /// pairing as userAccountControl.
        /// </summary>
        private const string ATTR_GROUP_TYPE = "groupType";
        /// <summary>
        /// The only entry whose m_isLargeData is set to true, so IsLargeData is true for member and
        /// false for every other registered entry.
        /// </summary>
        private const string ATTR_MEMBER = "member";
        private const string ATTR_MEMBER_OF = "memberOf";
        private const string ATTR_PRIMARY_GROUP_TOKEN = "primaryGroupToken";
        /// <summary>
        /// Operating-system constants, each registered as a single string.
        /// </summary>
        private const string ATTR_OS = "operatingSystem";
        private const string ATTR_OS_VERSION = "operatingSystemVersion";
        private const string ATTR_OS_SERVICE_PACK = "operatingSystemServicePack";
        private const string ATTR_OS_HOTFIX = "operatingSystemHotfix";
        private const string ATTR_KEYWORDS = "keywords";
        private const string ATTR_MANAGED_BY = "managedBy";
        private const string ATTR_SERVICE_BINDING_INFORMATION = "serviceBindingInformation";
        /// <summary>
        /// Authorization-store constants. The application name, data and version are strings, the
        /// role, task, scope and operation links are DistinguishedName[], and the role-definition
        /// flag is Boolean.
        /// </summary>
        private const string ATTR_MSDS_APPLICATION_NAME = "msDS-AzApplicationName";
        private const string ATTR_MSDS_APPLICATION_DATA = "msDS-AzApplicationData";
        private const string ATTR_MSDS_APPLICATION_VERSION = "msDS-AzApplicationVersion";
        private const string ATTR_MSDS_MEMBERS_FOR_AZ_ROLE = "msDS-MembersForAzRole";
        private const string ATTR_MSDS_MEMBERS_FOR_AZ_ROLE_BL = "msDS-MembersForAzRoleBL";
        private const string ATTR_MSDS_TASKS_FOR_AZ_ROLE = "msDS-TasksForAzRole";
        private const string ATTR_MSDS_AZ_SCOPE_NAME = "msDS-AzScopeName";
        private const string ATTR_MSDS_OPERATIONS_FOR_AZ_TASK = "msDS-OperationsForAzTask";
        private const string ATTR_MSDS_TASK_IS_ROLE_DEFINITION = "msDS-AzTaskIsRoleDefinition";
        /// <summary>
        /// Last constant; its registration is the final step of the static constructor.
        /// </summary>
        private const string ATTR_WBEM_PATH = "wbemPath";
        #endregion
        #region FIELDS - MEMBERS
        // member vars
        private string m_name;
        /// <summary>
        /// Key in g_attributesBySchemaId. Guid.Empty marks the Unknown entry and the ten
        /// server-level entries that are kept out of that table.
        /// </summary>
        private Guid m_guid;
        /// <summary>
        /// Raw CLR type of values as read from the directory. It is protected, unlike the other
        /// fields, and stays null for the Unknown entry because the static constructor never
        /// assigns it there.
        /// </summary>
        protected Type m_nativeType;
        /// <summary>
        /// CLR type callers see for the attribute's values, such as Guid for objectGUID while the
        /// raw form is byte[].
        /// </summary>
        private Type m_type;
        /// <summary>
        /// True for entries the static constructor marks as computed or treated as computed, such
        /// as canonicalName, the allowed* lists, the USNs, managedObjects and the token groups.
        /// </summary>
        private bool m_isComputed;
        /// <summary>
        /// Defaults to false; only the member registration sets it.
        /// </summary>
        private bool m_isLargeData;
        /// <summary>
        /// Optional per-attribute check used by IsValid. It is null for every entry except "name".
        /// </summary>
        private IsValidChecker m_isValidChecker;
        #endregion

        #region FIELDS - DELEGATES (private)
        /// <summary>
        /// Signature for validity checks: takes a value of any type and returns whether it is
        /// acceptable for the attribute.
        /// </summary>
        private delegate bool IsValidChecker(Object value);
        #endregion
        #endregion

        #region FIELDS - LOOKUP TABLES (private)
        /**
			 * All defined attributes, keyed by their LDAP display name
			 */
        static private Dictionary<string, AttributeType> g_attributesByName = 
            new Dictionary<string, AttributeType>(StringComparer.InvariantCultureIgnoreCase);
        /**
         * Attributes with a schema id, keyed by their Schema Id Guid
         */
        static private Dictionary<Guid, AttributeType> g_attributesBySchemaId = new Dictionary<Guid, AttributeType>();
        #endregion

        #region Shared Methods
        #region Protected
        /// <summary>
        /// Static accessor that returns attr.AttributeName for derived types. There is no null
        /// check, so a null argument raises NullReferenceException.
        /// </summary>
        protected static string GetName(AttributeType attr)
        {
            return attr.AttributeName;
        }
        #endregion

        #region Internal
        /**
         * Retrieves an AttributeType by its LDAP display name
         */
        internal static AttributeType Get(String name)
        {
            // Looks a descriptor up by name through the table's InvariantCultureIgnoreCase
            // comparer, so "DistinguishedName" and "distinguishedname" both return the
            // distinguishedName entry.
            AttributeType attribute;
            // TryGetValue leaves attribute null on a miss, so an unregistered name yields null
            // rather than the Unknown entry. A null name makes Dictionary throw
            // ArgumentNullException.
            g_attributesByName.TryGetValue(name, out attribute);
            return attribute;
        }

        /**
         * Retrieves an AttributeType by its Schema Id Guid
         */
        internal static AttributeType Get(Guid schemaId)
        {
            // Looks a descriptor up by schema GUID. Guid.Empty returns the Unknown entry, while
            // the ten server-level names are not in this table and cannot be found this way.
            AttributeType attribute;
            // On a miss, such as a GUID absent from the catalogue, the method returns null.
            // Callers must check for null before using the result.
            if (!g_attributesBySchemaId.TryGetValue(schemaId, out attribute))
                attribute = null;
            return attribute;
        }

        /**
         * Get all defined attributes
         */
        internal static ICollection<AttributeType> GetAttributes()
        {
            // Returns the name table's own value collection, not a copy. It includes Unknown and
            // the name-only server entries, so it holds more descriptors than the schema-id table.
            return g_attributesByName.Values;
        }
        #endregion
        #endregion

        #region Instance Members
        #region Protected
        #region Constructors
        /// <summary>
        /// Empty Constructor
        /// </summary>
        /// <remarks>
        /// Derived objects set the Attribute name, schemeGuid, valueType
        /// </remarks>
        protected AttributeType()
        {
        }

        /// <summary>
        /// Serialization Constructor
        /// </summary>
        protected AttributeType(SerializationInfo info, StreamingContext context)
        {
            // Deserialization cannot proceed without the property bag, so a null info is rejected
            // before any field is read.
            if (info == null)
                throw new ArgumentNullException("info");

            // Each key here must match one written in GetObjectData. m_nativeType and
            // m_isLargeData are not read, so a deserialized instance leaves them at null and
            // false.
            m_name = info.GetString("AttributeType::m_name");
            // GetObjectData wrote the GUID with ToString, and this constructor parses that text
            // back into the same value.
            m_guid = new Guid(info.GetString("AttributeType::m_guid"));
            // Restores the presented value type only; the raw type is not part of the serialized
            // form.
            m_type = (Type)info.GetValue("AttributeType::m_type", typeof(Type));
            // Restores the computed flag exactly as written.
            m_isComputed = info.GetBoolean("AttributeType::m_isComputed");
            // The delegate comes back as written. A null delegate stays null, so IsValid on the
            // copy accepts any value, just like the original.
            m_isValidChecker = (IsValidChecker)info.GetValue("AttributeType::m_isValidChecker", typeof(IsValidChecker));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Checks validity of value using delegate
        /// </summary>
        /// <param name="value">Value.</param>
        protected internal bool IsValid(object value)
        {
            // Starts from true, so an attribute without a checker accepts any value, including
            // null.
            bool isValid = true;
            // Only the "name" entry has a checker. Rdn.IsValid("") and Rdn.IsValid(42) both return
            // false, while Description.IsValid(null) returns true.
            if (m_isValidChecker != null)
                isValid = m_isValidChecker(value);

            // The result is whatever the checker returned, or true when there was none. No
            // exception from the checker is caught here.
            return isValid;
        }
        #endregion
        #endregion
        #endregion

        #region Public Definitions
        #region Properties (public)
        /// <summary>
        /// The identity of a descriptor. Equals, ==, GetHashCode and ToString all read it, and the
        /// setter is protected so only derived types or this class can change it.
        /// </summary>
        public string AttributeName
        {
            get { return m_name; }
            protected set { m_name = value; }
        }

        /// <summary>
        /// The GUID key used by Get(Guid). Server-level entries and Unknown report Guid.Empty, so a
        /// caller cannot tell those entries apart by SchemaGuid alone.
        /// </summary>
        protected internal Guid SchemaGuid
        {
            get { return m_guid; }
            protected set { m_guid = value; }
        }

        /// <summary>
        /// Unlike the other properties, the setter carries no narrower modifier. Any code in the
        /// assembly or a derived type can reassign it, and because instances are shared, the change
        /// is seen by every user of that descriptor.
        /// </summary>
        protected internal Type NativeType
        {
            get { return m_nativeType; }
            set { m_nativeType = value; }
        }

        /// <summary>
        /// The CLR type values are presented as. For DN-typed entries it is DistinguishedName even
        /// though the native type is string.
        /// </summary>
        protected internal Type ValueType
        {
            get { return m_type; }
            protected set { m_type = value; }
        }

        /// <summary>
        /// Reports whether the static constructor flagged the attribute as computed; this class
        /// itself never uses the flag.
        /// </summary>
        protected internal bool IsComputedValue
        {
            get { return m_isComputed; }
            protected set { m_isComputed = value; }
        }

        /// <summary>
        /// True only for the member descriptor; set during construction and not preserved through
        /// serialization.
        /// </summary>
        protected internal bool IsLargeData
        {
            get { return m_isLargeData; }
            protected set { m_isLargeData = value; }
        }

        #region Special attributes(these attributes have been defined just for 
        // internal processing and do not get mapped to any active directory attributes).

        /// <summary>
        /// Represent an unknown attribute. This is used in cases when multi valued attributes have been
        /// queried various properites.
        /// </summary>
        /// <remarks>
        /// For example, If membership is retrieved for 10 users, we do not know which users 
        /// have values and which one's are empty. To solve this, cache is created for all 10 users initially, 
        /// and each time an attribute value is returned, its retrieved Id is compared to the existing Ids
        /// in the cache and the value is merged into the corresponding element in the cache.
        /// 
        /// This attribute id is used to denote the Id to determine that the appropriate attribute
        /// does not exist.
        /// </remarks>
        public static AttributeType Unknown { get { return g_attributesByName[ATTR_UNKNOWN]; } }
        #endregion

        #region Properties which define Active Directory attributes
        /// <summary>
        /// Each property indexes the name table and returns the single shared instance created by
        /// the static constructor, so repeated calls give the same reference. The indexer throws
        /// KeyNotFoundException for a key not in the table.
        /// </summary>
        public static AttributeType DnsHostName { get { return g_attributesByName[ATTR_DNS_HOSTNAME]; } }
        public static AttributeType DSServiceName { get { return g_attributesByName[ATTR_DS_SERVICE_NAME]; } }
        public static AttributeType DefaultNamingContext { get { return g_attributesByName[ATTR_DEFAULT_NAMING_CONTEXT]; } }
        public static AttributeType RootDomainNamingContext { get { return g_attributesByName[ATTR_ROOT_DOMAIN_NAMING_CONTEXT]; } }
        public static AttributeType ConfigurationNamingContext { get { return g_attributesByName[ATTR_CONFIG_NAMING_CONTEXT]; } }
        public static AttributeType SchemaNamingContext { get { return g_attributesByName[ATTR_SCHEMA_NAMING_CONTEXT]; } }
        public static AttributeType NamingContexts { get { return g_attributesByName[ATTR_NAMING_CONTEXTS]; } }
        public static AttributeType ForestFunctionality { get { return g_attributesByName[ATTR_FOREST_FUNC]; } }
        public static AttributeType IsGlobalCatalogReady { get { return g_attributesByName[ATTR_IS_GC_READY]; } }
        public static AttributeType CurrentTime { get { return g_attributesByName[ATTR_CURRENT_TIME]; } }
        public static AttributeType HighestCommittedUSN { get { return g_attributesByName[ATTR_HIGHEST_COMMITTED_USN]; } }
        /// <summary>
        /// Named Rdn but returns the "name" entry, which carries the non-empty string check.
        /// </summary>
        public static AttributeType Rdn { get { return g_attributesByName[ATTR_NAME]; } }
        public static AttributeType CanonicalName { get { return g_attributesByName[ATTR_CANONICAL_NAME]; } }
        /// <summary>
        /// Returns the "cn" entry.
        /// </summary>
        public static AttributeType CommonName { get { return g_attributesByName[ATTR_CN]; } }
        public static AttributeType OU { get { return g_attributesByName[ATTR_OU]; } }
        public static AttributeType DistinguishedName { get { return g_attributesByName[ATTR_DN]; } }
        /// <summary>
        /// Reads through the misspelled constant, whose value is "description".
        /// </summary>
        public static AttributeType Description { get { return g_attributesByName[ATTR_DESCIPTION]; } }
        public static AttributeType DisplayName { get { return g_attributesByName[ATTR_DISPLAY_NAME]; } }
        public static AttributeType ObjectCategory { get { return g_attributesByName[ATTR_OBJ_CATEGORY]; } }
        public static AttributeType ObjectClass { get { return g_attributesByName[ATTR_OBJ_CLASS]; } }
        /// <summary>
        /// Returns the objectGUID entry, whose native type is byte[] and value type Guid.
        /// </summary>
        public static AttributeType ObjectGuid { get { return g_attributesByName[ATTR_OBJ_GUID]; } }
        public static AttributeType ObjectSid { get { return g_attributesByName[ATTR_OBJ_SID]; } }
        public static AttributeType SidHistory { get { return g_attributesByName[ATTR_SID_HISTORY]; } }
        /// <summary>
        /// Returns the systemFlags entry, an int.
        /// </summary>
        public static AttributeType SystemFlags { get { return g_attributesByName[ATTR_SYS_FLAGS]; } }
        public static AttributeType AllowedAttributes { get { return g_attributesByName[ATTR_ALLOWED_ATTR]; } }
        public static AttributeType AllowedAttributesEffective { get { return g_attributesByName[ATTR_ALLOWED_ATTR_EFFECTIVE]; } }
        public static AttributeType AllowedChildClasses { get { return g_attributesByName[ATTR_ALLOWED_CLASS]; } }
        public static AttributeType AllowedChildClassesEffective { get { return g_attributesByName[ATTR_ALLOWED_CLASS_EFFECTIVE]; } }
        public static AttributeType CreateTimeStamp { get { return g_attributesByName[ATTR_CREATE_TIMESTAMP]; } }
        public static AttributeType WhenCreated { get { return g_attributesByName[ATTR_WHEN_CREATED]; } }
        public static AttributeType MasteredBy { get { return g_attributesByName[ATTR_MASTERED_BY]; } }
        public static AttributeType AdminDescription { get { return g_attributesByName[ATTR_ADMIN_DESCRIPTION]; } }
        public static AttributeType WWWHomePage { get { return g_attributesByName[ATTR_WWW_HOME_PAGE]; } }
        public static AttributeType USNChanged { get { return g_attributesByName[ATTR_USN_CHANGED]; } }
        public static AttributeType USNCreated { get { return g_attributesByName[ATTR_USN_CREATED]; } }
        public static AttributeType ManagedObjects { get { return g_attributesByName[ATTR_MANAGED_OBJECTS]; } }
        /// <summary>
        /// Returns the lDAPDisplayName entry; the attribute name is lower-case "l" followed by
        /// upper-case "DAP".
        /// </summary>
        public static AttributeType LdapDisplayName { get { return g_attributesByName[ATTR_LDAP_DISPLAY_NAME]; } }
        public static AttributeType RdnAttId { get { return g_attributesByName[ATTR_RDN_ATT_ID]; } }
        public static AttributeType MayContain { get { return g_attributesByName[ATTR_MAY_CONTAIN]; } }
        public static AttributeType SystemMayContain { get { return g_attributesByName[ATTR_SYS_MAY_CONTAIN]; } }
        public static AttributeType MustContain { get { return g_attributesByName[ATTR_MUST_CONTAIN]; } }
        public static AttributeType SystemMustContain { get { return g_attributesByName[ATTR_SYS_MUST_CONTAIN]; } }
        public static AttributeType AuxiliaryClass { get { return g_attributesByName[ATTR_AUX_CLASS]; } }
        public static AttributeType SystemAuxiliaryClass { get { return g_attributesByName[ATTR_SYS_AUX_CLASS]; } }
        /// <summary>
        /// This property is the descriptor of the schemaIDGUID attribute. The instance property
        /// SchemaGuid, by contrast, is the GUID key of whichever descriptor it is called on.
        /// </summary>
        public static AttributeType SchemaIDGuid { get { return g_attributesByName[ATTR_SCHEMA_ID_GUID]; } }
        public static AttributeType IsSingleValued { get { return g_attributesByName[ATTR_IS_SINGLE_VALUE]; } }
        public static AttributeType SubClassOf { get { return g_attributesByName[ATTR_SUBCLASS_OF]; } }
        public static AttributeType DefaultSecurityDescriptor { get { return g_attributesByName[ATTR_DEFAULT_SD]; } }
        public static AttributeType DsUiAdminNotification { get { return g_attributesByName[ATTR_DS_UI_ADMIN_NOTIFICATION]; } }
        public static AttributeType AdminPropertyPages { get { return g_attributesByName[ATTR_ADMIN_PROPERTY_PAGES]; } }
        public static AttributeType DnsRoot { get { return g_attributesByName[ATTR_DNS_ROOT]; } }
        public static AttributeType NCName { get { return g_attributesByName[ATTR_NCNAME]; } }
        /// <summary>
        /// Returns the nETBIOSName entry; the property casing differs from the attribute name,
        /// which is harmless because lookup ignores case.
        /// </summary>
        public static AttributeType NetBiosName { get { return g_attributesByName[ATTR_NETBIOS_NAME]; } }
        public static AttributeType TrustParent { get { return g_attributesByName[ATTR_TRUST_PARENT]; } }
        public static AttributeType Options { get { return g_attributesByName[ATTR_OPTIONS]; } }
        public static AttributeType TrustAttributes { get { return g_attributesByName[ATTR_TRUST_ATTR]; } }
        public static AttributeType TrustType { get { return g_attributesByName[ATTR_TRUST_TYPE]; } }
        public static AttributeType TrustPartner { get { return g_attributesByName[ATTR_TRUST_PARTNER]; } }
        public static AttributeType TrustDirection { get { return g_attributesByName[ATTR_TRUST_DIRECTION]; } }
        public static AttributeType SecurityIdentifier { get { return g_attributesByName[ATTR_SECURITY_IDENTIFIER]; } }
        /// <summary>
        /// Returns the "dc" entry.
        /// </summary>
        public static AttributeType DC { get { return g_attributesByName[ATTR_DC]; } }
        /// <summary>
        /// Returns the hyphenated msDS-Behavior-Version entry, an int.
        /// </summary>
        public static AttributeType MSDSBehaviorVersion { get { return g_attributesByName[ATTR_MSDS_BEHAVIOR_VER]; } }
        public static AttributeType NTMixedDomain { get { return g_attributesByName[ATTR_NT_MIXED_DOMAIN]; } }
        public static AttributeType FsmoRoleOwner { get { return g_attributesByName[ATTR_FSMO_ROLE_OWNER]; } }
        public static AttributeType PwdHistoryLength { get { return g_attributesByName[ATTR_PWD_HISTORY_LENGTH]; } }
        /// <summary>
        /// Reads through the misspelled constant, whose value is "minPwdLength".
        /// </summary>
        public static AttributeType MinPwdLength { get { return g_attributesByName[ATTR_MIN_PWD_LEGNTH]; } }
        public static AttributeType LockoutThreshold { get { return g_attributesByName[ATTR_LOCKOUT_THRESHOLD]; } }
        public static AttributeType LockoutObservationWindow { get { return g_attributesByName[ATTR_LOCKOUT_OBSERVATION_WINDOW]; } }
        public static AttributeType PwdProperties { get { return g_attributesByName[ATTR_PWD_PROPERTIES]; } }
        public static AttributeType GivenName { get { return g_attributesByName[ATTR_GIVEN_NAME]; } }
        public static AttributeType HomePhone { get { return g_attributesByName[ATTR_HOME_PHONE]; } }
        public static AttributeType Location { get { return g_attributesByName[ATTR_LOCATION]; } }
        public static AttributeType EmployeeID { get { return g_attributesByName[ATTR_EMPLOYEE_ID]; } }
        public static AttributeType Department { get { return g_attributesByName[ATTR_DEPARTMENT]; } }
        public static AttributeType Initials { get { return g_attributesByName[ATTR_INITIALS]; } }
        /// <summary>
        /// Named Surname but returns the "sn" entry.
        /// </summary>
        public static AttributeType Surname { get { return g_attributesByName[ATTR_SN]; } }
        public static AttributeType PrimaryGroupId { get { return g_attributesByName[ATTR_PRIMARY_GROUP_ID]; } }
        public static AttributeType Uid { get { return g_attributesByName[ATTR_UID]; } }
        public static AttributeType UidNumber { get { return g_attributesByName[ATTR_UIDNUMBER]; } }
        public static AttributeType GidNumber { get { return g_attributesByName[ATTR_GIDNUMBER]; } }
        public static AttributeType LoginShell { get { return g_attributesByName[ATTR_LOGIN_SHELL]; } }
        public static AttributeType Gecos { get { return g_attributesByName[ATTR_GECOS]; } }
        public static AttributeType UnixHomeDirectory { get { return g_attributesByName[ATTR_UNIX_HOME_DIR]; } }
        public static AttributeType UnixUserPassword { get { return g_attributesByName[ATTR_UNIX_USER_PW]; } }
        public static AttributeType UserAccountControl { get { return g_attributesByName[ATTR_USER_ACC_CONTROL]; } }
        /// <summary>
        /// Reads through the constant spelled PRINCIPLE, whose value is "userPrincipalName".
        /// </summary>
        public static AttributeType UserPrincipalName { get { return g_attributesByName[ATTR_USER_PRINCIPLE_NAME]; } }
        public static AttributeType PwdLastSet { get { return g_attributesByName[ATTR_PWD_LAST_SET]; } }
        public static AttributeType TokenGroups { get { return g_attributesByName[ATTR_TOKEN_GROUP]; } }
        public static AttributeType TokenGroupsGlobalAndUniversal { get { return g_attributesByName[ATTR_TGGAU]; } }
        /// <summary>
        /// Returns the tokenGroupsNoGCAcceptable entry; property and attribute casing differ, which
        /// the comparer ignores.
        /// </summary>
        public static AttributeType TokenGroupsNoGcAcceptable { get { return g_attributesByName[ATTR_TGNoGCAcceptable]; } }
        public static AttributeType AltSecurityIdentities { get { return g_attributesByName[ATTR_ALT_SECURITY_ID]; } }
        public static AttributeType SamAccountName { get { return g_attributesByName[ATTR_SAM_ACC_NAME]; } }
        public static AttributeType Mail { get { return g_attributesByName[ATTR_MAIL]; } }
        /// <summary>
        /// The MSSFU30 properties each return an msSFU30 entry registered next to the plain Unix
        /// ones.
        /// </summary>
        public static AttributeType MSSFU30UidNumber { get { return g_attributesByName[ATTR_SFU30_UIDNUMBER]; } }
        public static AttributeType MSSFU30Name { get { return g_attributesByName[ATTR_SFU30_NAME]; } }
        public static AttributeType MSSFU30LoginShell { get { return g_attributesByName[ATTR_SFU30_LOGIN_SHELL]; } }
        public static AttributeType MSSFU30HomeDirectory { get { return g_attributesByName[ATTR_SFU30_HOME_DIR]; } }
        public static AttributeType MSSFU30GidNumber { get { return g_attributesByName[ATTR_SFU30_GIDNUMBER]; } }
        public static AttributeType MSSFU30NisDomain { get { return g_attributesByName[ATTR_SFU30_NIS_DOMAIN]; } }
        public static AttributeType MSSFU30Password { get { return g_attributesByName[ATTR_SFU30_PW]; } }
        public static AttributeType MSSFU30Gecos { get { return g_attributesByName[ATTR_SFU30_GECOS]; } }
        public static AttributeType ServicePrincipalName { get { return g_attributesByName[ATTR_SERVICE_PRINCIPAL_NAME]; } }
        public static AttributeType LastLogonTimestamp { get { return g_attributesByName[ATTR_LAST_LOGON_TIMESTAMP]; } }
        public static AttributeType AccountExpires { get { return g_attributesByName[ATTR_ACCOUNT_EXPIRES]; } }
        public static AttributeType LockoutDuration { get { return g_attributesByName[ATTR_LOCKOUT_DURATION]; } }
        public static AttributeType LockoutTime { get { return g_attributesByName[ATTR_LOCKOUT_TIME]; } }
        public static AttributeType MinPwdAge { get { return g_attributesByName[ATTR_MIN_PWD_AGE]; } }
        public static AttributeType MaxPwdAge { get { return g_attributesByName[ATTR_MAX_PWD_AGE]; } }
        /// <summary>
        /// Returns the physicalDeliveryOfficeName entry under a shortened property name.
        /// </summary>
        public static AttributeType PhyDeliveryOfficeName { get { return g_attributesByName[ATTR_PHYSICAL_DELIVERY_OFFICE_NAME]; } }
        /// <summary>
        /// The entry it returns has AttributeName "TelephoneNumber" with a capital T.
        /// </summary>
        public static AttributeType TelephoneNumber { get { return g_attributesByName[ATTR_TELEPHONE_NUMBER]; } }
        public static AttributeType OtherTelephone { get { return g_attributesByName[ATTR_OTHER_TELEPHONE]; } }
        public static AttributeType Url { get { return g_attributesByName[ATTR_URL]; } }
        public static AttributeType StreetAddress { get { return g_attributesByName[ATTR_STREET_ADDRESS]; } }
        public static AttributeType PostOfficeBox { get { return g_attributesByName[ATTR_POST_OFFICE_BOX]; } }
        /// <summary>
        /// Locality, State and Country return the "l", "st" and "co" entries.
        /// </summary>
        public static AttributeType Locality { get { return g_attributesByName[ATTR_LOCALITY]; } }
        public static AttributeType State { get { return g_attributesByName[ATTR_STATE]; } }
        public static AttributeType PostalCode { get { return g_attributesByName[ATTR_POSTAL_CODE]; } }
        public static AttributeType Country { get { return g_attributesByName[ATTR_COUNTRY]; } }
        public static AttributeType OtherHomePhone { get { return g_attributesByName[ATTR_OTHER_HOME_PHONE]; } }
        public static AttributeType Pager { get { return g_attributesByName[ATTR_PAGER]; } }
        public static AttributeType OtherPager { get { return g_attributesByName[ATTR_OTHER_PAGER]; } }
        public static AttributeType Mobile { get { return g_attributesByName[ATTR_MOBILE]; } }
        public static AttributeType OtherMobile { get { return g_attributesByName[ATTR_OTHER_MOBILE]; } }
        public static AttributeType FacsimileTelephoneNumber { get { return g_attributesByName[ATTR_FACSIMILE_TELE_NO]; } }
        public static AttributeType OtherFacsimileTelephoneNumber { get { return g_attributesByName[ATTR_OTHER_FACSIMILE_TELE_NO]; } }
        public static AttributeType IpPhone { get { return g_attributesByName[ATTR_IP_PHONE]; } }
        public static AttributeType OtherIpPhone { get { return g_attributesByName[ATTR_OTHER_IP_PHONE]; } }
        public static AttributeType Title { get { return g_attributesByName[ATTR_TITLE]; } }
        public static AttributeType Company { get { return g_attributesByName[ATTR_COMPANY]; } }
        public static AttributeType Manager { get { return g_attributesByName[ATTR_MANAGER]; } }
        public static AttributeType DirectReports { get { return g_attributesByName[ATTR_DIRECT_REPORTS]; } }
        public static AttributeType ProfilePath { get { return g_attributesByName[ATTR_PROFILE_PATH]; } }
        public static AttributeType ScriptPath { get { return g_attributesByName[ATTR_SCRIPT_PATH]; } }
        public static AttributeType HomeDirectory { get { return g_attributesByName[ATTR_HOME_DIR]; } }
        public static AttributeType HomeDrive { get { return g_attributesByName[ATTR_HOME_DRIVE]; } }
        public static AttributeType MsnpAllowDialin { get { return g_attributesByName[ATTR_MSNP_ALLOW_DIALIN]; } }
        public static AttributeType MsnpCallingStationId { get { return g_attributesByName[ATTR_MSNP_CALLING_STATION_ID]; } }
        public static AttributeType MsRadiusServiceType { get { return g_attributesByName[ATTR_MS_RADIUS_SERVICE_TYPE]; } }
        public static AttributeType MsRadiusCallbackNumber { get { return g_attributesByName[ATTR_MS_RADIUS_CALLBACK_NUMBER]; } }
        public static AttributeType MsRadiusFramedIpAddress { get { return g_attributesByName[ATTR_MS_RADIUS_FRAMED_IP_ADDRESS]; } }
        public static AttributeType MsRadiusFramedRoute { get { return g_attributesByName[ATTR_MS_RADIUS_FRAMED_ROUTE]; } }
        public static AttributeType GroupType { get { return g_attributesByName[ATTR_GROUP_TYPE]; } }
        /// <summary>
        /// Returns the one descriptor whose IsLargeData is true.
        /// </summary>
        public static AttributeType Member { get { return g_attributesByName[ATTR_MEMBER]; } }
        /// <summary>
        /// Returns memberOf, registered as DistinguishedName[] and not flagged computed or large.
        /// </summary>
        public static AttributeType MemberOf { get { return g_attributesByName[ATTR_MEMBER_OF]; } }
        public static AttributeType PrimaryGroupToken { get { return g_attributesByName[ATTR_PRIMARY_GROUP_TOKEN]; } }
        public static AttributeType OperatingSystem { get { return g_attributesByName[ATTR_OS]; } }
        public static AttributeType OperatingSystemVersion { get { return g_attributesByName[ATTR_OS_VERSION]; } }
        public static AttributeType OperatingSystemServicePack { get { return g_attributesByName[ATTR_OS_SERVICE_PACK]; } }
        public static AttributeType OperatingSystemHotFix { get { return g_attributesByName[ATTR_OS_HOTFIX]; } }
        public static AttributeType Keywords { get { return g_attributesByName[ATTR_KEYWORDS]; } }
        public static AttributeType ManagedBy { get { return g_attributesByName[ATTR_MANAGED_BY]; } }
        public static AttributeType ServiceBindingInformation { get { return g_attributesByName[ATTR_SERVICE_BINDING_INFORMATION]; } }
        public static AttributeType MSDSApplicationName { get { return g_attributesByName[ATTR_MSDS_APPLICATION_NAME]; } }
        public static AttributeType MSDSApplicationData { get { return g_attributesByName[ATTR_MSDS_APPLICATION_DATA]; } }
        public static AttributeType MSDSApplicationVersion { get { return g_attributesByName[ATTR_MSDS_APPLICATION_VERSION]; } }
        public static AttributeType MSDSMembersForAzRole { get { return g_attributesByName[ATTR_MSDS_MEMBERS_FOR_AZ_ROLE]; } }
        public static AttributeType MSDSMembersForAzRoleBL { get { return g_attributesByName[ATTR_MSDS_MEMBERS_FOR_AZ_ROLE_BL]; } }
        public static AttributeType MSDSTasksForAzRole { get { return g_attributesByName[ATTR_MSDS_TASKS_FOR_AZ_ROLE]; } }
        public static AttributeType MSDSAzScopeName { get { return g_attributesByName[ATTR_MSDS_AZ_SCOPE_NAME]; } }
        public static AttributeType MSDSOperationsForAzTask { get { return g_attributesByName[ATTR_MSDS_OPERATIONS_FOR_AZ_TASK]; } }
        public static AttributeType MSDSTaskIsRoleDefinition { get { return g_attributesByName[ATTR_MSDS_TASK_IS_ROLE_DEFINITION]; } }
        /// <summary>
        /// Last of the static accessors; it returns the wbemPath entry, a string array.
        /// </summary>
        public static AttributeType WbemPath { get { return g_attributesByName[ATTR_WBEM_PATH]; } }
        #endregion
        #endregion
        #endregion

        #region Construction
        /// <summary>
        /// Runs once, before the first use of any static member or the first instance is created,
        /// and fills both tables. Dictionary.Add throws on a duplicate key, so a repeated name
        /// (compared without case) or a repeated non-empty GUID aborts it. The type then becomes
        /// unusable through TypeInitializationException.
        /// </summary>
        static AttributeType()
        {
            // One local reused for every entry. Each block assigns a fresh instance before setting
            // fields, so no two table entries share an object.
            AttributeType attrType;

            #region Special attributes (these attributes have been defined just for 
            //internal processing and do not get mapped to any active directory attributes.

            /**
			 * This attribute is used to indicate an attribute we don't recognise (OID),
			 * so we cache but skip the value.
			 */
            attrType = new AttributeType();
            // The sentinel name is set directly on the field because the constructor has no
            // parameters.
            attrType.m_name = ATTR_UNKNOWN;
            // Guid.Empty becomes the schema-table key for this entry, so Get(Guid.Empty) returns
            // Unknown.
            attrType.m_guid = Guid.Empty;
            // The raw type is never assigned here, so Unknown.NativeType is null.
            attrType.m_type = typeof(string);
            attrType.m_isComputed = false;
            // Registered in both tables first, which claims the Guid.Empty key in the schema-id
            // table before any later entry could.
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);
            #endregion

            #region Active Directory attributes
            // First Active Directory entry; it has a real GUID and goes into both tables.
            attrType = new AttributeType();
            attrType.m_name = ATTR_DNS_HOSTNAME;
            attrType.m_guid = new Guid("72e39547-7b18-11d1-adef-00c04fd8d5cd");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // First name-only entry. Adding its Guid.Empty to the schema table would make
            // Dictionary.Add throw ArgumentException, since Unknown already holds that key, so
            // only the name table receives it.
            attrType = new AttributeType();
            attrType.m_name = ATTR_DS_SERVICE_NAME;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            // The naming-context entries all pair DistinguishedName with a raw string and go into
            // the name table only.
            attrType = new AttributeType();
            attrType.m_name = ATTR_DEFAULT_NAMING_CONTEXT;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_ROOT_DOMAIN_NAMING_CONTEXT;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_CONFIG_NAMING_CONTEXT;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_SCHEMA_NAMING_CONTEXT;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            // Multi-valued: DistinguishedName[] over string[], one DN per naming context.
            attrType = new AttributeType();
            attrType.m_name = ATTR_NAMING_CONTEXTS;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            // forestFunctionality is registered as int for both value and native type.
            attrType = new AttributeType();
            attrType.m_name = ATTR_FOREST_FUNC;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            // isGlobalCatalogReady is registered as bool for both types.
            attrType = new AttributeType();
            attrType.m_name = ATTR_IS_GC_READY;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(bool);
            attrType.m_nativeType = typeof(bool);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            // currentTime stays a string in both types, unlike createTimeStamp and whenCreated,
            // which register DateTime.
            attrType = new AttributeType();
            attrType.m_name = ATTR_CURRENT_TIME;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            // highestCommittedUSN is a long and is the last name-only entry; the registrations
            // after it add to both tables again.
            attrType = new AttributeType();
            attrType.m_name = ATTR_HIGHEST_COMMITTED_USN;
            attrType.m_guid = Guid.Empty;
            attrType.m_type = typeof(long);
            attrType.m_nativeType = typeof(long);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);

            // The "name" attribute, the one entry given a validity delegate.
            attrType = new AttributeType();
            attrType.m_name = ATTR_NAME;
            attrType.m_guid = new Guid("bf967a0e-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            // The checker uses "as string", so any non-string value becomes null. Both null and ""
            // fail string.IsNullOrEmpty, so "CN=x" passes while "", null and 5 are rejected.
            attrType.m_isValidChecker = new IsValidChecker(value => {
                return (!string.IsNullOrEmpty(value as string));
            });
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Flagged computed, with plain strings for both types.
            attrType = new AttributeType();
            attrType.m_name = ATTR_CANONICAL_NAME;
            attrType.m_guid = new Guid("9a7ad945-ca53-11d1-bbd0-0080c76670c0");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // cn is registered as a single string.
            attrType = new AttributeType();
            attrType.m_name = ATTR_CN;
            attrType.m_guid = new Guid("bf96793f-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // ou is registered as a single string.
            attrType = new AttributeType();
            attrType.m_name = ATTR_OU;
            attrType.m_guid = new Guid("bf9679f0-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Pairs DistinguishedName with a raw string.
            attrType = new AttributeType();
            attrType.m_name = ATTR_DN;
            attrType.m_guid = new Guid("bf9679e4-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Registered as string[], so description is treated as multi-valued here while
            // displayName is single-valued.
            attrType = new AttributeType();
            attrType.m_name = ATTR_DESCIPTION;
            attrType.m_guid = new Guid("bf967950-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_DISPLAY_NAME;
            attrType.m_guid = new Guid("bf967953-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // objectCategory is kept as a raw string in both types.
            attrType = new AttributeType();
            attrType.m_name = ATTR_OBJ_CATEGORY;
            attrType.m_guid = new Guid("26d97369-6070-11d1-a9c6-0000f80367c1");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Multi-valued; the raw string[] of class names is paired with ClassType[].
            attrType = new AttributeType();
            attrType.m_name = ATTR_OBJ_CLASS;
            attrType.m_guid = new Guid("bf9679e5-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(ClassType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // The raw byte[] is paired with Guid as the presented type.
            attrType = new AttributeType();
            attrType.m_name = ATTR_OBJ_GUID;
            attrType.m_guid = new Guid("bf9679e7-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Guid);
            attrType.m_nativeType = typeof(byte[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // The raw byte[] is paired with SecurityIdentifier.
            attrType = new AttributeType();
            attrType.m_name = ATTR_OBJ_SID;
            attrType.m_guid = new Guid("bf9679e8-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(SecurityIdentifier);
            attrType.m_nativeType = typeof(byte[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Each element of the native byte[][] is one SID, matched by one SecurityIdentifier in
            // the presented array.
            attrType = new AttributeType();
            attrType.m_name = ATTR_SID_HISTORY;
            attrType.m_guid = new Guid("17eb4278-d167-11d0-b002-0000f80367c1");
            attrType.m_type = typeof(SecurityIdentifier[]);
            attrType.m_nativeType = typeof(byte[][]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // systemFlags stays an int in both types.
            attrType = new AttributeType();
            attrType.m_name = ATTR_SYS_FLAGS;
            attrType.m_guid = new Guid("e0fa1e62-9b45-11d0-afdd-00c04fd930c9");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Constructed.
            // Not actually stored on an attribute, calculated/constructed by DC: every object
            // has at least one of these, an empty list at least.
            attrType = new AttributeType();
            // Presented as an array of this same descriptor class over raw attribute-name strings,
            // and flagged computed.
            attrType.m_name = ATTR_ALLOWED_ATTR;
            attrType.m_guid = new Guid("9a7ad940-ca53-11d1-bbd0-0080c76670c0");
            attrType.m_type = typeof(AttributeType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Same pairing as allowedAttributes and also computed.
            attrType.m_name = ATTR_ALLOWED_ATTR_EFFECTIVE;
            attrType.m_guid = new Guid("9a7ad941-ca53-11d1-bbd0-0080c76670c0");
            attrType.m_type = typeof(AttributeType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Presented as ClassType[] over raw class-name strings and flagged computed.
            attrType.m_name = ATTR_ALLOWED_CLASS;
            attrType.m_guid = new Guid("9a7ad942-ca53-11d1-bbd0-0080c76670c0");
            attrType.m_type = typeof(ClassType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Same ClassType[] pairing and computed flag as allowedChildClasses.
            attrType.m_name = ATTR_ALLOWED_CLASS_EFFECTIVE;
            attrType.m_guid = new Guid("9a7ad943-ca53-11d1-bbd0-0080c76670c0");
            attrType.m_type = typeof(ClassType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Constructed.
            attrType = new AttributeType();
            // DateTime for both types and flagged computed.
            attrType.m_name = ATTR_CREATE_TIMESTAMP;
            attrType.m_guid = new Guid("2df90d73-009f-11d2-aa4c-00c04fd7d83a");
            attrType.m_type = typeof(DateTime);
            attrType.m_nativeType = typeof(DateTime);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Constructed.
            attrType = new AttributeType();
            // Like createTimeStamp: DateTime both ways and computed.
            attrType.m_name = ATTR_WHEN_CREATED;
            attrType.m_guid = new Guid("bf967a78-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(DateTime);
            attrType.m_nativeType = typeof(DateTime);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Constructed.
            attrType = new AttributeType();
            // A computed list of DNs, DistinguishedName[] over string[].
            attrType.m_name = ATTR_MASTERED_BY;
            attrType.m_guid = new Guid("e48e64e0-12c9-11d3-9102-00c04fd91ab1");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // adminDescription is a single string, not computed.
            attrType.m_name = ATTR_ADMIN_DESCRIPTION;
            attrType.m_guid = new Guid("bf967919-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // wWWHomePage is a single string, not computed.
            attrType.m_name = ATTR_WWW_HOME_PAGE;
            attrType.m_guid = new Guid("bf967a7a-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Constructed.
            // 64 bit signed integer - Specifies the update sequence number (USN) that was last used on the local directory server replica to originate a change to the object.
            attrType = new AttributeType();
            // Int64 both ways and computed.
            attrType.m_name = ATTR_USN_CHANGED;
            attrType.m_guid = new Guid("bf967a6f-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Constructed.
            attrType = new AttributeType();
            // Same Int64 pairing and computed flag as uSNChanged.
            attrType.m_name = ATTR_USN_CREATED;
            attrType.m_guid = new Guid("bf967a70-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Treated as computed because it is a backlink.
            attrType = new AttributeType();
            // DN list flagged computed; compare member and directReports, which use the same types
            // but are not computed.
            attrType.m_name = ATTR_MANAGED_OBJECTS;
            attrType.m_guid = new Guid("0296c124-40da-11d1-a9c0-0000f80367c1");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // LDAP Display Name.
            attrType = new AttributeType();
            // lDAPDisplayName is a plain string.
            attrType.m_name = ATTR_LDAP_DISPLAY_NAME;
            attrType.m_guid = new Guid("bf96799a-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // (attributeID) (rDNattID)
            attrType = new AttributeType();
            // A single AttributeType presented over a raw string, unlike mayContain and
            // mustContain, which are arrays.
            attrType.m_name = ATTR_RDN_ATT_ID;
            attrType.m_guid = new Guid("bf967a0f-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(AttributeType);
            attrType.m_nativeType = typeof(string);	// rdnatt-id
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The four may/must entries all present AttributeType[] over raw string[].
            attrType.m_name = ATTR_MAY_CONTAIN;
            attrType.m_guid = new Guid("bf9679bf-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(AttributeType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The system variant, registered with the same pairing as mayContain.
            attrType.m_name = ATTR_SYS_MAY_CONTAIN;
            attrType.m_guid = new Guid("bf967a44-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(AttributeType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);


            attrType = new AttributeType();
            // mustContain uses the same AttributeType[] over string[] pairing.
            attrType.m_name = ATTR_MUST_CONTAIN;
            attrType.m_guid = new Guid("bf9679d3-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(AttributeType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The system variant of mustContain, same pairing.
            attrType.m_name = ATTR_SYS_MUST_CONTAIN;
            attrType.m_guid = new Guid("bf967a45-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(AttributeType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);


            attrType = new AttributeType();
            // Auxiliary classes are presented as ClassType[] over raw string[].
            attrType.m_name = ATTR_AUX_CLASS;
            attrType.m_guid = new Guid("bf96792c-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(ClassType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The system variant of auxiliaryClass, same pairing.
            attrType.m_name = ATTR_SYS_AUX_CLASS;
            attrType.m_guid = new Guid("bf967a43-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(ClassType[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);


            attrType = new AttributeType();
            // A raw byte[] presented as Guid, like objectGUID.
            attrType.m_name = ATTR_SCHEMA_ID_GUID;
            attrType.m_guid = new Guid("bf967923-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Guid);
            attrType.m_nativeType = typeof(byte[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);


            attrType = new AttributeType();
            // isSingleValued is a bool in both types.
            attrType.m_name = ATTR_IS_SINGLE_VALUE;
            attrType.m_guid = new Guid("bf967992-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(bool);
            attrType.m_nativeType = typeof(bool);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);


            attrType = new AttributeType();
            // A single ClassType over a raw string.
            attrType.m_name = ATTR_SUBCLASS_OF;
            attrType.m_guid = new Guid("bf967a3b-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(ClassType);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // defaultSecurityDescriptor is kept as a string in both types.
            attrType.m_name = ATTR_DEFAULT_SD;
            attrType.m_guid = new Guid("807a6d30-1669-11d0-a064-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Registered as string[] for both types.
            attrType.m_name = ATTR_DS_UI_ADMIN_NOTIFICATION;
            attrType.m_guid = new Guid("f6ea0a94-6f91-11d2-9905-0000f87a57d4");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Registered as string[] for both types.
            attrType.m_name = ATTR_ADMIN_PROPERTY_PAGES;
            attrType.m_guid = new Guid("52458038-ca6a-11d0-afff-0000f80367c1");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // dnsRoot is a single string.
            attrType.m_name = ATTR_DNS_ROOT;
            attrType.m_guid = new Guid("bf967959-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // nCName pairs DistinguishedName with a raw string.
            attrType.m_name = ATTR_NCNAME;
            attrType.m_guid = new Guid("bf9679d6-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // nETBIOSName is a single string.
            attrType.m_name = ATTR_NETBIOS_NAME;
            attrType.m_guid = new Guid("bf9679d8-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // trustParent is kept as a plain string, not DistinguishedName.
            attrType.m_name = ATTR_TRUST_PARENT;
            attrType.m_guid = new Guid("b000ea7a-a086-11d0-afdd-00c04fd930c9");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // options is an int in both types.
            attrType.m_name = ATTR_OPTIONS;
            attrType.m_guid = new Guid("f0f8ffab-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);


            attrType = new AttributeType();
            // The trust attributes, type and direction entries are ints in both types.
            attrType.m_name = ATTR_TRUST_ATTR;
            attrType.m_guid = new Guid("80a67e5a-9f22-11d0-afdd-00c04fd930c9");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // trustType is an int in both types.
            attrType.m_name = ATTR_TRUST_TYPE;
            attrType.m_guid = new Guid("bf967a60-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // trustPartner is a plain string.
            attrType.m_name = ATTR_TRUST_PARTNER;
            attrType.m_guid = new Guid("bf967a5d-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // trustDirection is an int in both types.
            attrType.m_name = ATTR_TRUST_DIRECTION;
            attrType.m_guid = new Guid("bf967a5c-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // A raw byte[] presented as SecurityIdentifier, like objectSid.
            attrType.m_name = ATTR_SECURITY_IDENTIFIER;
            attrType.m_guid = new Guid("bf967a2f-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(SecurityIdentifier);
            attrType.m_nativeType = typeof(byte[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // dc is a single string.
            attrType.m_name = ATTR_DC;
            attrType.m_guid = new Guid("19195a55-6da0-11d0-afd3-00c04fd930c9");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The hyphenated name goes into the table unchanged and is matched without regard to
            // case.
            attrType.m_name = ATTR_MSDS_BEHAVIOR_VER;
            attrType.m_guid = new Guid("d31a8757-2447-4545-8081-3bb610cacbf2");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // nTMixedDomain is an int in both types.
            attrType.m_name = ATTR_NT_MIXED_DOMAIN;
            attrType.m_guid = new Guid("3e97891f-8c01-11d0-afda-00c04fd930c9");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // fSMORoleOwner pairs DistinguishedName with a raw string.
            attrType.m_name = ATTR_FSMO_ROLE_OWNER;
            attrType.m_guid = new Guid("66171887-8f3c-11d0-afda-00c04fd930c9");
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // pwdHistoryLength is an int in both types.
            attrType.m_name = ATTR_PWD_HISTORY_LENGTH;
            attrType.m_guid = new Guid("bf967a09-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // minPwdLength is an int in both types.
            attrType.m_name = ATTR_MIN_PWD_LEGNTH;
            attrType.m_guid = new Guid("bf9679c3-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // lockoutThreshold is an int in both types.
            attrType.m_name = ATTR_LOCKOUT_THRESHOLD;
            attrType.m_guid = new Guid("bf9679a6-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Int64 rather than int, unlike the neighbouring policy counts.
            attrType.m_name = ATTR_LOCKOUT_OBSERVATION_WINDOW;
            attrType.m_guid = new Guid("bf9679a4-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // pwdProperties is an int in both types.
            attrType.m_name = ATTR_PWD_PROPERTIES;
            attrType.m_guid = new Guid("bf967a0b-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The person-name and contact entries from givenName to sn are single strings.
            attrType.m_name = ATTR_GIVEN_NAME;
            attrType.m_guid = new Guid("f0f8ff8e-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_HOME_PHONE;
            attrType.m_guid = new Guid("f0f8ffa1-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_LOCATION;
            attrType.m_guid = new Guid("09dcb79f-165f-11d0-a064-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_EMPLOYEE_ID;
            attrType.m_guid = new Guid("bf967962-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_DEPARTMENT;
            attrType.m_guid = new Guid("bf96794f-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_INITIALS;
            attrType.m_guid = new Guid("f0f8ff90-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // sn is a single string.
            attrType.m_name = ATTR_SN;
            attrType.m_guid = new Guid("bf967a41-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Multi-valued string[]. Its GUID literal is upper-case, which Guid parsing accepts,
            // but SchemaGuid.ToString and the serialized form are lower-case.
            attrType.m_name = ATTR_UID;
            attrType.m_guid = new Guid("0BB0FCA0-1E89-429f-901A-1413894D9F59");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // uidNumber is an int in both types.
            attrType.m_name = ATTR_UIDNUMBER;
            attrType.m_guid = new Guid("850FCC8F-9C6B-47e1-B671-7C654BE4D5B3");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // gidNumber is an int in both types.
            attrType.m_name = ATTR_GIDNUMBER;
            attrType.m_guid = new Guid("C5B95F0C-EC9E-41c4-849C-B46597ED6696");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The Unix shell, gecos, home directory and password entries are single strings.
            attrType.m_name = ATTR_LOGIN_SHELL;
            attrType.m_guid = new Guid("A553D12C-3231-4C5E-8ADF-8D189697721E");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_GECOS;
            attrType.m_guid = new Guid("A3E03F1F-1D55-4253-A0AF-30C2A784E46E");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_UNIX_HOME_DIR;
            attrType.m_guid = new Guid("BC2DBA12-000F-464D-BF1D-0808465D8843");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // unixUserPassword is a single string.
            attrType.m_name = ATTR_UNIX_USER_PW;
            attrType.m_guid = new Guid("612CB747-C0E8-4F92-9221-FDD5F15B550D");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // The "Account Control Flags" 
            attrType = new AttributeType();
            // Raw int flags presented as UserAccountControl.
            attrType.m_name = ATTR_USER_ACC_CONTROL;
            attrType.m_guid = new Guid("bf967a68-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(UserAccountControl);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // pwdLastSet is stored as Int64 in both types.
            attrType.m_name = ATTR_PWD_LAST_SET;
            attrType.m_guid = new Guid("bf967a0a-0de6-11d0-a285-00aa003049e2");
            // A 64-bit large integer, like the other time values nearby.
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // userPrincipalName is a single string.
            attrType.m_name = ATTR_USER_PRINCIPLE_NAME;
            attrType.m_guid = new Guid("28630ebb-41d5-11d1-a9c1-0000f80367c1");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Computed SID list: byte[][] raw, SecurityIdentifier[] presented.
            attrType.m_name = ATTR_TOKEN_GROUP;
            attrType.m_guid = new Guid("B7C69E6D-2CC7-11D2-854E-00A0C983F608");
            attrType.m_type = typeof(SecurityIdentifier[]);
            attrType.m_nativeType = typeof(byte[][]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Same computed SID-list pairing as tokenGroups.
            attrType.m_name = ATTR_TGGAU;
            attrType.m_guid = new Guid("46a9b11d-60ae-405a-b7e8-ff8a58d456d2");
            attrType.m_type = typeof(SecurityIdentifier[]);
            attrType.m_nativeType = typeof(byte[][]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Same computed SID-list pairing as tokenGroups.
            attrType.m_name = ATTR_TGNoGCAcceptable;
            attrType.m_guid = new Guid("040fc392-33df-11d2-98b2-0000f87a57d4");
            attrType.m_type = typeof(SecurityIdentifier[]);
            attrType.m_nativeType = typeof(byte[][]);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // primaryGroupID is an int in both types.
            attrType.m_name = ATTR_PRIMARY_GROUP_ID;
            attrType.m_guid = new Guid("bf967a00-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);


            attrType = new AttributeType();
            // altSecurityIdentities is multi-valued, string[] in both types.
            attrType.m_name = ATTR_ALT_SECURITY_ID;
            attrType.m_guid = new Guid("00fbf30c-91fe-11d1-aebc-0000f80367c1");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // sAMAccountName is a single string.
            attrType.m_name = ATTR_SAM_ACC_NAME;
            attrType.m_guid = new Guid("3e0abfd0-126a-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // mail is a single string.
            attrType.m_name = ATTR_MAIL;
            attrType.m_guid = new Guid("bf967961-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);


            // Unix attributes
            attrType = new AttributeType();
            // The msSFU30 entries mirror the Unix ones: numbers as int, the rest as strings.
            attrType.m_name = ATTR_SFU30_UIDNUMBER;
            attrType.m_guid = new Guid("8e1431b1-f885-4f4b-ad17-fe93aaf18395");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msSFU30Name is a single string.
            attrType.m_name = ATTR_SFU30_NAME;
            attrType.m_guid = new Guid("16c5d1d3-35c2-4061-a870-a5cefda804f0");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_SFU30_LOGIN_SHELL;
            attrType.m_guid = new Guid("60c76413-4c78-4ec1-a16b-0ce251f80d5e");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_SFU30_HOME_DIR;
            attrType.m_guid = new Guid("48b2e7f7-2364-4cc5-89bf-36f959fa8b6b");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_SFU30_GIDNUMBER;
            // msSFU30GidNumber is an int in both types.
            attrType.m_guid = new Guid("5e717e27-a9ea-4035-a848-f3c937e505f7");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_SFU30_NIS_DOMAIN;
            attrType.m_guid = new Guid("9ee3b2e3-c7f3-45f8-8c9f-1382be4984d2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_SFU30_PW;
            // msSFU30Password is a single string.
            attrType.m_guid = new Guid("d44f88ae-42e3-4805-bc5b-bb3a98a712ae");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            attrType.m_name = ATTR_SFU30_GECOS;
            attrType.m_guid = new Guid("39183512-e109-4e0e-b096-2a0507b77b7b");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // servicePrincipalName is multi-valued, string[] in both types.
            attrType.m_name = ATTR_SERVICE_PRINCIPAL_NAME;
            attrType.m_guid = new Guid("f3a64788-5306-11d1-a9c5-0000f80367c1");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // lastLogonTimestamp is kept as Int64 in both types, with no DateTime type recorded.
            attrType.m_name = ATTR_LAST_LOGON_TIMESTAMP;
            attrType.m_guid = new Guid("c0e20a04-0e5a-4ff3-9482-5efeaecd7060");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // accountExpires is Int64 in both types.
            attrType.m_name = ATTR_ACCOUNT_EXPIRES;
            attrType.m_guid = new Guid("bf967915-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // lockoutDuration is Int64 in both types.
            attrType.m_name = ATTR_LOCKOUT_DURATION;
            attrType.m_guid = new Guid("bf9679a5-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // lockoutTime is Int64 in both types.
            attrType.m_name = ATTR_LOCKOUT_TIME;
            attrType.m_guid = new Guid("28630ebf-41d5-11d1-a9c1-0000f80367c1");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // minPwdAge is Int64 in both types.
            attrType.m_name = ATTR_MIN_PWD_AGE;
            attrType.m_guid = new Guid("bf9679c2-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // maxPwdAge is Int64 in both types.
            attrType.m_name = ATTR_MAX_PWD_AGE;
            attrType.m_guid = new Guid("bf9679bb-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(Int64);
            attrType.m_nativeType = typeof(Int64);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // physicalDeliveryOfficeName is a single string.
            attrType.m_name = ATTR_PHYSICAL_DELIVERY_OFFICE_NAME;
            attrType.m_guid = new Guid("bf9679f7-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Added under the capitalised key "TelephoneNumber"; the comparer still resolves any
            // casing of the name to this entry.
            attrType.m_name = ATTR_TELEPHONE_NUMBER;
            attrType.m_guid = new Guid("bf967a49-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The multi-valued partner of TelephoneNumber, string[] in both types.
            attrType.m_name = ATTR_OTHER_TELEPHONE;
            attrType.m_guid = new Guid("f0f8ffa5-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // url is string[] in both types.
            attrType.m_name = ATTR_URL;
            attrType.m_guid = new Guid("9a9a0221-4a5b-11d1-a9c3-0000f80367c1");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // streetAddress is a single string.
            attrType.m_name = ATTR_STREET_ADDRESS;
            attrType.m_guid = new Guid("f0f8ff84-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // postOfficeBox is string[] in both types.
            attrType.m_name = ATTR_POST_OFFICE_BOX;
            attrType.m_guid = new Guid("bf9679fb-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // l is a single string.
            attrType.m_name = ATTR_LOCALITY;
            attrType.m_guid = new Guid("bf9679a2-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // st is a single string.
            attrType.m_name = ATTR_STATE;
            attrType.m_guid = new Guid("bf967a39-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // postalCode is a single string.
            attrType.m_name = ATTR_POSTAL_CODE;
            attrType.m_guid = new Guid("bf9679fd-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // co is a single string.
            attrType.m_name = ATTR_COUNTRY;
            attrType.m_guid = new Guid("f0f8ffa7-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // otherHomePhone is string[], the multi-valued partner of homePhone.
            attrType.m_name = ATTR_OTHER_HOME_PHONE;
            attrType.m_guid = new Guid("f0f8ffa2-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // pager is a single string.
            attrType.m_name = ATTR_PAGER;
            attrType.m_guid = new Guid("f0f8ffa6-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // otherPager is string[].
            attrType.m_name = ATTR_OTHER_PAGER;
            attrType.m_guid = new Guid("f0f8ffa4-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // mobile is a single string.
            attrType.m_name = ATTR_MOBILE;
            attrType.m_guid = new Guid("f0f8ffa3-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // otherMobile is string[].
            attrType.m_name = ATTR_OTHER_MOBILE;
            attrType.m_guid = new Guid("0296c11e-40da-11d1-a9c0-0000f80367c1");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // facsimileTelephoneNumber is a single string.
            attrType.m_name = ATTR_FACSIMILE_TELE_NO;
            attrType.m_guid = new Guid("bf967974-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // otherFacsimileTelephoneNumber is string[].
            attrType.m_name = ATTR_OTHER_FACSIMILE_TELE_NO;
            attrType.m_guid = new Guid("0296c11d-40da-11d1-a9c0-0000f80367c1");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // ipPhone is a single string.
            attrType.m_name = ATTR_IP_PHONE;
            attrType.m_guid = new Guid("4d146e4a-48d4-11d1-a9c3-0000f80367c1");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // otherIpPhone is string[].
            attrType.m_name = ATTR_OTHER_IP_PHONE;
            attrType.m_guid = new Guid("4d146e4b-48d4-11d1-a9c3-0000f80367c1");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // title is a single string.
            attrType.m_name = ATTR_TITLE;
            attrType.m_guid = new Guid("bf967a55-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // company is a single string.
            attrType.m_name = ATTR_COMPANY;
            attrType.m_guid = new Guid("f0f8ff88-1191-11d0-a060-00aa006c33ed");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // A single DN, DistinguishedName over a raw string.
            attrType.m_name = ATTR_MANAGER;
            attrType.m_guid = new Guid("bf9679b5-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // A DN list that is not flagged computed, unlike managedObjects.
            attrType.m_name = ATTR_DIRECT_REPORTS;
            attrType.m_guid = new Guid("bf967a1c-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // profilePath is a single string.
            attrType.m_name = ATTR_PROFILE_PATH;
            attrType.m_guid = new Guid("bf967a05-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // scriptPath is a single string.
            attrType.m_name = ATTR_SCRIPT_PATH;
            attrType.m_guid = new Guid("bf9679a8-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // homeDirectory is a single string.
            attrType.m_name = ATTR_HOME_DIR;
            attrType.m_guid = new Guid("bf967985-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // homeDrive is a single string.
            attrType.m_name = ATTR_HOME_DRIVE;
            attrType.m_guid = new Guid("bf967986-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msNPAllowDialin is Boolean in both types.
            attrType.m_name = ATTR_MSNP_ALLOW_DIALIN;
            attrType.m_guid = new Guid("db0c9085-c1f2-11d1-bbc5-0080c76670c0");
            attrType.m_type = typeof(Boolean);
            attrType.m_nativeType = typeof(Boolean);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msNPCallingStationID is a single string.
            attrType.m_name = ATTR_MSNP_CALLING_STATION_ID;
            attrType.m_guid = new Guid("db0c9089-c1f2-11d1-bbc5-0080c76670c0");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msRADIUSServiceType is an int in both types.
            attrType.m_name = ATTR_MS_RADIUS_SERVICE_TYPE;
            attrType.m_guid = new Guid("db0c90b6-c1f2-11d1-bbc5-0080c76670c0");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msRadiusCallbackNumber is a single string.
            attrType.m_name = ATTR_MS_RADIUS_CALLBACK_NUMBER;
            attrType.m_guid = new Guid("db0c909c-c1f2-11d1-bbc5-0080c76670c0");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The framed address is registered as an int, not as a string.
            attrType.m_name = ATTR_MS_RADIUS_FRAMED_IP_ADDRESS;
            attrType.m_guid = new Guid("db0c90a4-c1f2-11d1-bbc5-0080c76670c0");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msRADIUSFramedRoute is string[] in both types.
            attrType.m_name = ATTR_MS_RADIUS_FRAMED_ROUTE;
            attrType.m_guid = new Guid("db0c90a9-c1f2-11d1-bbc5-0080c76670c0");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Raw int presented as GroupType.
            attrType.m_name = ATTR_GROUP_TYPE;
            attrType.m_guid = new Guid("9a9a021e-4a5b-11d1-a9c3-0000f80367c1");
            attrType.m_type = typeof(GroupType);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The one entry that sets m_isLargeData before being added to the tables.
            attrType.m_name = ATTR_MEMBER;
            attrType.m_guid = new Guid("bf9679c0-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            attrType.m_isLargeData = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // memberOf uses the same DN-list pairing as member but leaves m_isLargeData false.
            attrType.m_name = ATTR_MEMBER_OF;
            attrType.m_guid = new Guid("bf967991-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            // Constructed.
            attrType = new AttributeType();
            // A computed int.
            attrType.m_name = ATTR_PRIMARY_GROUP_TOKEN;
            attrType.m_guid = new Guid("c0ed8738-7efd-4481-84d9-66d2db8be369");
            attrType.m_type = typeof(int);
            attrType.m_nativeType = typeof(int);
            attrType.m_isComputed = true;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // The operating-system entries through the hotfix are single strings.
            attrType.m_name = ATTR_OS;
            attrType.m_guid = new Guid("3e978925-8c01-11d0-afda-00c04fd930c9");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // operatingSystemVersion is a single string.
            attrType.m_name = ATTR_OS_VERSION;
            attrType.m_guid = new Guid("3e978926-8c01-11d0-afda-00c04fd930c9");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // operatingSystemServicePack is a single string.
            attrType.m_name = ATTR_OS_SERVICE_PACK;
            attrType.m_guid = new Guid("3e978927-8c01-11d0-afda-00c04fd930c9");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // operatingSystemHotfix is a single string.
            attrType.m_name = ATTR_OS_HOTFIX;
            attrType.m_guid = new Guid("bd951b3c-9c96-11d0-afdd-00c04fd930c9");
            attrType.m_type = typeof(string);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // keywords is string[] in both types.
            attrType.m_name = ATTR_KEYWORDS;
            attrType.m_guid = new Guid("bf967993-0de6-11d0-a285-00aa003049e2");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // A single DN, DistinguishedName over a raw string.
            attrType.m_name = ATTR_MANAGED_BY;
            attrType.m_guid = new Guid("0296c120-40da-11d1-a9c0-0000f80367c1");
            attrType.m_type = typeof(DistinguishedName);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // serviceBindingInformation is string[] in both types.
            attrType.m_name = ATTR_SERVICE_BINDING_INFORMATION;
            attrType.m_guid = new Guid("b7b1311c-b82e-11d0-afee-0000f80367c1");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // typeof(String) and typeof(string) name the same type, so these entries are ordinary
            // strings.
            attrType.m_name = ATTR_MSDS_APPLICATION_NAME;
            attrType.m_guid = new Guid("db5b0728-6208-4876-83b7-95d3e5695275");
            attrType.m_type = typeof(String);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msDS-AzApplicationData is a string in both types.
            attrType.m_name = ATTR_MSDS_APPLICATION_DATA;
            attrType.m_guid = new Guid("503fc3e8-1cc6-461a-99a3-9eee04f402a7");
            attrType.m_type = typeof(String);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msDS-AzApplicationVersion is a string in both types.
            attrType.m_name = ATTR_MSDS_APPLICATION_VERSION;
            attrType.m_guid = new Guid("7184a120-3ac4-47ae-848f-fe0ab20784d4");
            attrType.m_type = typeof(String);
            attrType.m_nativeType = typeof(string);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // DN lists linking authorization roles, tasks and operations, all DistinguishedName[]
            // over string[].
            attrType.m_name = ATTR_MSDS_MEMBERS_FOR_AZ_ROLE;
            attrType.m_guid = new Guid("F231DDD7-5367-40F7-9596-3081D728DD8C");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Same DN-list pairing as msDS-MembersForAzRole.
            attrType.m_name = ATTR_MSDS_MEMBERS_FOR_AZ_ROLE_BL;
            attrType.m_guid = new Guid("40FBB282-CD62-4E2C-93BA-E8B90E4D8984");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Same DN-list pairing as msDS-MembersForAzRole.
            attrType.m_name = ATTR_MSDS_TASKS_FOR_AZ_ROLE;
            attrType.m_guid = new Guid("65ADA4E0-1591-406F-A69F-59FDE4B22A38");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Also registered as DistinguishedName[] over string[].
            attrType.m_name = ATTR_MSDS_AZ_SCOPE_NAME;
            attrType.m_guid = new Guid("2894E62B-E3FE-4E92-BF60-0779D2463278");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Same DN-list pairing as the other authorization links.
            attrType.m_name = ATTR_MSDS_OPERATIONS_FOR_AZ_TASK;
            attrType.m_guid = new Guid("DE7F5478-99B4-4695-9E43-9F0F6B7326AA");
            attrType.m_type = typeof(DistinguishedName[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // msDS-AzTaskIsRoleDefinition is Boolean in both types.
            attrType.m_name = ATTR_MSDS_TASK_IS_ROLE_DEFINITION;
            attrType.m_guid = new Guid("7b078544-6c82-4fe9-872f-ff48ad2b2e26");
            attrType.m_type = typeof(Boolean);
            attrType.m_nativeType = typeof(Boolean);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);

            attrType = new AttributeType();
            // Final registration; after it both tables are complete and are not added to elsewhere
            // in this class.
            attrType.m_name = ATTR_WBEM_PATH;
            attrType.m_guid = new Guid("244b2970-5abd-11d0-afd2-00c04fd930c9");
            attrType.m_type = typeof(string[]);
            attrType.m_nativeType = typeof(string[]);
            attrType.m_isComputed = false;
            g_attributesByName.Add(attrType.AttributeName, attrType);
            g_attributesBySchemaId.Add(attrType.SchemaGuid, attrType);
            #endregion 
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Explicit interface implementation, so it is called through ISerializable by the
        /// formatter rather than from ordinary code.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Nothing can be written without the property bag, so a null info is rejected
            // immediately.
            if (info == null)
                throw new ArgumentNullException("info");

            // Each key carries the "AttributeType::" prefix, so a derived type can add its own
            // keys without clashing.
            info.AddValue("AttributeType::m_name", m_name);
            // The GUID travels as its string form and is parsed back with new Guid(string) in the
            // serialization constructor.
            info.AddValue("AttributeType::m_guid", m_guid.ToString());
            // The declared type typeof(Type) matches the type the serialization constructor asks
            // for.
            info.AddValue("AttributeType::m_type", m_type, typeof(Type));
            // The computed flag is written as a Boolean.
            info.AddValue("AttributeType::m_isComputed", m_isComputed);
            // The delegate is written with its declared delegate type; for most entries it is
            // null.
            info.AddValue("AttributeType::m_isValidChecker", m_isValidChecker, typeof(IsValidChecker));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the attribute name, so string formatting prints "sAMAccountName", not the type
        /// name.
        /// </summary>
        public override string ToString()
        {
            return AttributeName;
        }

        /// <summary>
        /// Compares only names. A deserialized copy therefore equals its registered original even
        /// though the two are different objects.
        /// </summary>
        public override bool Equals(Object obj)
        {
            bool isEqual = false;
            // The "is" test is false for null and for other types, so those inputs yield false
            // without an exception.
            if (obj is AttributeType)
            {
                AttributeType attr = (AttributeType)obj;
                // String == is an ordinal, case-sensitive comparison, unlike name lookup. Two
                // descriptors named "cn" and "CN" would not be equal.
                isEqual = (this.m_name == attr.m_name);
            }
            return isEqual;
        }

        /// <summary>
        /// Uses the same field as Equals, so equal descriptors hash alike and can serve as
        /// dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            return m_name.GetHashCode();
        }

        /// <summary>
        /// Null-aware equality: two nulls are equal, one null is unequal, otherwise names are
        /// compared ordinally.
        /// </summary>
        public static bool operator ==(AttributeType attr1, AttributeType attr2)
        {
            bool isEqual;

            // Casting to object forces reference comparison with null. Comparing the operands as
            // AttributeType here would call this operator again and recurse without end.
            bool attr1IsNull = ((object)attr1 == null);
            bool attr2IsNull = ((object)attr2 == null);
            if (attr1IsNull && attr2IsNull)
                isEqual = true;
            else if (attr1IsNull || attr2IsNull)
                isEqual = false;
            else
                isEqual = (attr1.AttributeName == attr2.AttributeName);
            // For example, AttributeType.Mail == AttributeType.Get("MAIL") is true, because Get
            // returns the registered "mail" instance.
            return isEqual;
        }

        /// <summary>
        /// The exact negation of ==: false for two nulls, true when exactly one side is null,
        /// otherwise an ordinal name mismatch.
        /// </summary>
        public static bool operator !=(AttributeType attr1, AttributeType attr2)
        {
            bool notEqual;

            // These comparisons call the overloaded ==, which handles null through its object
            // casts, so they terminate and give the plain null test.
            bool attr1IsNull = (attr1 == (AttributeType)null);
            bool attr2IsNull = (attr2 == (AttributeType)null);
            if (attr1IsNull && attr2IsNull)
                notEqual = false;
            else if (attr1IsNull || attr2IsNull)
                notEqual = true;
            else
                notEqual = (attr1.AttributeName != attr2.AttributeName);
            // For example, AttributeType.Mail != null is true, and Mail != Get("mail") is false.
            return notEqual;
        }
        #endregion
    }
}
