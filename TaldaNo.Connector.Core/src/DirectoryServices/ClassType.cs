/*
 * Keeps a fixed, process-wide registry of directory schema classes, each pairing a directory class
 * name with its schema GUID and the attribute that forms its relative distinguished name. The
 * static constructor builds every instance once and files it in two maps, one keyed by name
 * without regard to case and one keyed by GUID. The static properties and the two Get overloads
 * only read from these maps. Instances are compared by name rather than by reference. So a copy
 * rebuilt by deserialization, which carries name, GUID and RDN attribute as named values, still
 * equals the registered instance of the same name.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using Microsoft.Win32.SafeHandles;

#endregion

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// ClassType classifies directory entities.
    /// </summary>
    [Serializable]
    public class ClassType : ISerializable
    {
        #region Class Schema Names

        /// <summary>
        /// This name is registered like every other entry, so Get("--unknown--") and the Unknown
        /// property return the same instance; its RDN attribute is AttributeType.Unknown.
        /// </summary>
        private const string CLS_UNKNOWN = "--unknown--";
        private const string CLS_TOP = "top";
        private const string CLS_SCHEMACLASS = "classSchema";
        private const string CLS_CROSSREF = "crossRef";        
        private const string CLS_TRUSTEDDOMAIN = "trustedDomain";
        private const string CLS_NTDSDA = "ntdsdsa";
        /// <summary>
        /// Registered in the static constructor but, unlike every other name here, exposed by no
        /// static property; reach it through Get(string) or Get(Guid).
        /// </summary>
        private const string CLS_DSUISETTINGS = "dSUISettings";
        private const string CLS_DOMAINDNS = "domainDNS";
        private const string CLS_CONTAINER = "container";
        private const string CLS_BUILTIN_DOMAIN = "builtinDomain";
        private const string CLS_COMPUTER = "computer";        
        private const string CLS_PERSON = "person";
        private const string CLS_USER = "user";
        private const string CLS_GROUP = "group";
        private const string CLS_SCP = "serviceConnectionPoint";
        private const string CLS_CLASSSTORE = "classStore";
        private const string CLS_OU = "organizationalUnit";
        private const string CLS_MSSFU30DOMAININFO = "msSFU30DomainInfo";
        private const string CLS_COUNTRY = "country";
        private const string CLS_ORGANIZATION = "organization";
        private const string CLS_POSIXACCOUNT = "posixAccount";
        private const string CLS_POSIXGROUP = "posixGroup";
        private const string CLS_SECURITY_PRINCIPAL = "securityPrincipal";
        private const string CLS_FOREIGN_SECURITY_PRINCIPAL = "foreignSecurityPrincipal";
        private const string CLS_MSMQ_MIGRATED_USER = "msmqMigratedUser";
        private const string CLS_SAM_DOMAIN_BASE = "samDomainBase";        
        private const string CLS_SITE = "site";
        private const string CLS_DISPLAY_SPECIFIER = "displaySpecifier";
        private const string CLS_SERVER = "server";
        /// <summary>
        /// These six names contain a hyphen and mixed case; the case-insensitive name map still
        /// matches them in any casing, e.g. Get("MSDS-AZROLE") returns the same instance as AzRole.
        /// </summary>
        private const string CLS_AZ_ADMIN_MANAGER = "msDS-AzAdminManager";
        private const string CLS_AZ_APPLICATION = "msDS-AzApplication";
        private const string CLS_AZ_OPERATION = "msDS-AzOperation";
        private const string CLS_AZ_TASK = "msDS-AzTask";
        private const string CLS_AZ_ROLE = "msDS-AzRole";
        private const string CLS_AZ_SCOPE = "msDS-AzScope";        

        #endregion                
        
        #region Fields

        /// <summary>
        /// The registered class name; Equals, GetHashCode, ToString and both equality operators
        /// work only from this field, so it must be set before an instance is hashed or printed.
        /// </summary>
        string m_name;
        /// <summary>
        /// Schema GUID; key of the id map, and written to the serialization stream in its string
        /// form rather than as a Guid value.
        /// </summary>
        Guid m_guid;
        /// <summary>
        /// Attribute forming the relative distinguished name of entries of this class; set in the
        /// static constructor or restored by the deserialization constructor.
        /// </summary>
        AttributeType m_rdn;        

        /// <summary>
        /// Name map built with StringComparer.InvariantCultureIgnoreCase, so lookups ignore letter
        /// case; every static property indexes it directly with its constant.
        /// </summary>
        static Dictionary<string, ClassType> g_classesByName;
        /// <summary>
        /// Id map holding the same instances as the name map; only Get(Guid) reads it. Both maps
        /// are filled only in the static constructor, so after type initialisation their content
        /// never changes.
        /// </summary>
        static Dictionary<Guid, ClassType> g_classesBySchemaId;

        #endregion

        #region Properties

        /// <summary>
        /// This and the other static class properties return the shared registered instance, so
        /// repeated calls yield the same object; the equality operators compare names anyway, so a
        /// deserialized copy also matches.
        /// </summary>
        public static ClassType AzAdminManager
        {
            get
            {
                // The indexer cannot miss here: the static constructor, which the runtime runs
                // before this getter is first used, registers every constant of this class.
                return g_classesByName[CLS_AZ_ADMIN_MANAGER];
            }
        }

        public static ClassType AzApplication
        {
            get
            {
                return g_classesByName[CLS_AZ_APPLICATION];
            }
        }

        public static ClassType AzOperation
        {
            get
            {
                return g_classesByName[CLS_AZ_OPERATION];
            }
        }

        public static ClassType AzRole
        {
            get
            {
                return g_classesByName[CLS_AZ_ROLE];
            }
        }

        public static ClassType AzScope
        {
            get
            {
                return g_classesByName[CLS_AZ_SCOPE];
            }
        }

        public static ClassType AzTask
        {
            get
            {
                return g_classesByName[CLS_AZ_TASK];
            }
        }

        /// <summary>
        /// Get 'builtinDomain' class.
        /// </summary>
        public static ClassType BuiltinDomain
        {
            get
            {
                return g_classesByName[CLS_BUILTIN_DOMAIN];
            }
        }

        /// <summary>
        /// Get 'classStore' class.
        /// </summary>
        public static ClassType ClassStore
        {
            get
            {
                return g_classesByName[CLS_CLASSSTORE];
            }
        }
        
        /// <summary>
        /// Get 'computer' class.
        /// </summary>
        public static ClassType Computer
        {
            get
            {
                return g_classesByName[CLS_COMPUTER];
            }
        }

        /// <summary>
        /// Get 'container' class.
        /// </summary>
        public static ClassType Container
        {
            get
            {
                return g_classesByName[CLS_CONTAINER];
            }
        }

        /// <summary>
        /// Get 'country' class.
        /// </summary>
        public static ClassType Country
        {
            get
            {
                return g_classesByName[CLS_COUNTRY];
            }
        }
        
        /// <summary>
        /// Get 'crossRef' class.
        /// </summary>
        public static ClassType CrossRef
        {
            get
            {
                return g_classesByName[CLS_CROSSREF];
            }
        }

        /// <summary>
        /// Get 'displaySpecifier' class.
        /// </summary>
        public static ClassType DisplaySpecifier
        {
            get
            {
                return g_classesByName[CLS_DISPLAY_SPECIFIER];
            }
        }

        /// <summary>
        /// Get 'domainDNS' class.
        /// </summary>
        public static ClassType DomainDns
        {
            get
            {
                return g_classesByName[CLS_DOMAINDNS];
            }
        }
        
        /// <summary>
        /// Get 'foreignSecurityPrincipal' class.
        /// </summary>
        public static ClassType ForeignSecurityPrincipal
        {
            get
            {
                return g_classesByName[CLS_FOREIGN_SECURITY_PRINCIPAL];
            }
        }

        /// <summary>
        /// Get 'group' class.
        /// </summary>
        public static ClassType Group
        {
            get
            {
                return g_classesByName[CLS_GROUP];
            }
        }        
        
        /// <summary>
        /// Get 'msmqMigratedUser' class.
        /// </summary>
        public static ClassType MsmqMigratedUser
        {
            get
            {
                return g_classesByName[CLS_MSMQ_MIGRATED_USER];
            }
        }

        /// <summary>
        /// Get 'msSFU30DomainInfo' class.
        /// </summary>
        public static ClassType MsSfu30DomainInfo
        {
            get
            {
                return g_classesByName[CLS_MSSFU30DOMAININFO];
            }
        }
        
        /// <summary>
        /// Name of this class as in Directory.
        /// </summary>
        public string Name
        {
            get
            {
                // Returns the name exactly as registered, which may differ in case from the string
                // given to Get(string); Get("USER").Name gives "user".
                return m_name;
            }
        }

        /// <summary>
        /// Get 'ntdsdsa' class.
        /// </summary>
        public static ClassType NtdsDsa
        {
            get
            {
                return g_classesByName[CLS_NTDSDA];
            }
        }

        /// <summary>
        /// Get 'organization' class.
        /// </summary>
        public static ClassType Organization
        {
            get
            {
                return g_classesByName[CLS_ORGANIZATION];
            }
        }

        /// <summary>
        /// Get organizational unit entry.
        /// </summary>
        public static ClassType OU
        {
            get
            {
                return g_classesByName[CLS_OU];
            }
        }

        /// <summary>
        /// Get 'person' class.
        /// </summary>
        public static ClassType Person
        {
            get
            {
                return g_classesByName[CLS_PERSON];
            }
        }

        /// <summary>
        /// Get 'posixAccount' class.
        /// </summary>
        public static ClassType PosixAccount
        {
            get
            {
                return g_classesByName[CLS_POSIXACCOUNT];
            }
        }

        /// <summary>
        /// Get 'posixGroup' class.
        /// </summary>
        public static ClassType PosixGroup
        {
            get
            {
                return g_classesByName[CLS_POSIXGROUP];
            }
        }

        /// <summary>
        /// Get the 'RDN' attribute for this class.
        /// </summary>
        protected internal AttributeType RdnAttribute
        {
            get
            {
                // For registered entries this is the value set in the static constructor; for a
                // deserialized copy it is whatever AttributeType the stream held.
                return m_rdn;
            }
        }

        /// <summary>
        /// Get 'samDomainBase' class.
        /// </summary>
        public static ClassType SamDomainBase
        {
            get
            {
                return g_classesByName[CLS_SAM_DOMAIN_BASE];
            }
        }

        /// <summary>
        /// Get 'classSchema' class.
        /// </summary>
        public static ClassType SchemaClass
        {
            get
            {
                return g_classesByName[CLS_SCHEMACLASS];
            }
        }
        
        /// <summary>
        /// Get schema entry object ID.
        /// </summary>
        protected internal Guid SchemaGuid
        {
            get
            {
                // Same value used as the key of the id map, so Get(cls.SchemaGuid) returns the
                // registered instance for any registered cls.
                return m_guid;
            }
        }

        /// <summary>
        /// Get SCP class.
        /// </summary>
        public static ClassType Scp
        {
            get
            {
                return g_classesByName[CLS_SCP];
            }
        }

        /// <summary>
        /// Get 'securityPrincipal' class.
        /// </summary>
        public static ClassType SecurityPrincipal
        {
            get
            {
                return g_classesByName[CLS_SECURITY_PRINCIPAL];
            }
        }

        /// <summary>
        /// Get 'server' class.
        /// </summary>
        public static ClassType Server
        {
            get
            {
                return g_classesByName[CLS_SERVER];
            }
        }

        /// <summary>
        /// Get 'site' class.
        /// </summary>
        public static ClassType Site
        {
            get
            {
                return g_classesByName[CLS_SITE];
            }
        }

        /// <summary>
        /// Get 'Top' class.
        /// </summary>
        public static ClassType Top
        {
            get
            {
                return g_classesByName[CLS_TOP];
            }
        }

        /// <summary>
        /// Get 'trustedDomain' class.
        /// </summary>
        public static ClassType TrustedDomain
        {
            get
            {
                return g_classesByName[CLS_TRUSTEDDOMAIN];
            }
        }

        /// <summary>
        /// Get '--unknown--' class.
        /// </summary>
        public static ClassType Unknown
        {
            get
            {
                return g_classesByName[CLS_UNKNOWN];
            }
        }

        /// <summary>
        /// Get 'user' class.
        /// </summary>
        public static ClassType User
        {
            get
            {
                return g_classesByName[CLS_USER];
            }
        }

        #endregion

        #region Construction
        
        /// <summary>
        /// Static constructor.
        /// </summary>
        static ClassType()
        {
            // Case-insensitive comparer: a name passed as "User" or "USER" resolves to the same
            // entry as "user".
            g_classesByName = new Dictionary<string, ClassType>(StringComparer.InvariantCultureIgnoreCase);
            // The id map uses Guid equality, so GUID strings that differ only in letter case, as
            // several literals below do, parse to equal keys.
            g_classesBySchemaId = new Dictionary<Guid, ClassType>();

            // One variable is reused: each block allocates a fresh instance, sets all three
            // fields, then adds that same object to both maps, so name and id lookups hand out
            // shared instances.
            ClassType cls;

            cls = new ClassType();
            cls.m_name = CLS_UNKNOWN;
            cls.m_guid = Guid.Empty;
            cls.m_rdn = AttributeType.Unknown;
            // Dictionary.Add throws on a duplicate key; because this runs in a static constructor,
            // a repeated name or GUID would make every later use of ClassType throw
            // TypeInitializationException.
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_TOP;
            cls.m_guid = new Guid("BF967ab7-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_SCHEMACLASS;
            // Guid parsing ignores letter case, so mixed-case literals like this one are accepted
            // and compare equal to lower-case spellings of the same value.
            cls.m_guid = new System.Guid("BF967a83-0DE6-11D0-A285-00AA003049E2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_CROSSREF;
            cls.m_guid = new System.Guid("BF967a8d-0de6-11d0-A285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_TRUSTEDDOMAIN;
            cls.m_guid = new System.Guid("BF967ab8-0de6-11d0-A285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_NTDSDA;
            cls.m_guid = new System.Guid("f0f8ffab-1191-11d0-a060-00aa006c33ed");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_DSUISETTINGS;
            // The dSUISettings entry gets CommonName like most entries; its only way in is the Get
            // overloads, as no property returns it.
            cls.m_guid = new System.Guid("09B10F14-6f93-11D2-9905-0000F87A57D4");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_DOMAINDNS;
            cls.m_guid = new System.Guid("19195a5b-6da0-11d0-afd3-00c04fd930c9");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_CONTAINER;
            cls.m_guid = new System.Guid("BF967a8b-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_BUILTIN_DOMAIN;
            cls.m_guid = new System.Guid("BF967a81-0DE6-11D0-A285-00AA003049E2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_AZ_ADMIN_MANAGER;
            cls.m_guid = new System.Guid("cfee1051-5f28-4bae-a863-5d0cc18a8ed1");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_AZ_APPLICATION;
            cls.m_guid = new System.Guid("DDF8DE9B-CBA5-4E12-842E-28D8B66F75EC");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_AZ_OPERATION;
            cls.m_guid = new System.Guid("860ABE37-9A9B-4FA4-B3D2-B8ACE5DF9EC5");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_AZ_TASK;
            cls.m_guid = new System.Guid("1ED3A473-9B1B-418A-BFA0-3A37B95A5306");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_AZ_ROLE;
            cls.m_guid = new Guid("8213EAC9-9D55-44DC-925C-E9A52B927644");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_AZ_SCOPE;
            cls.m_guid = new Guid("4FEAE054-CE55-47BB-860E-5B12063A51DE");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_COMPUTER;
            cls.m_guid = new System.Guid("bf967a86-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);            

            cls = new ClassType();
            cls.m_name = CLS_PERSON;            
            cls.m_guid = new System.Guid("bf967aa7-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);
            
            cls = new ClassType();
            cls.m_name = CLS_USER;            
            cls.m_guid = new System.Guid("bf967aba-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_GROUP;            
            cls.m_guid = new System.Guid("bf967a9c-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_SCP;            
            cls.m_guid = new System.Guid("28630ec1-41d5-11d1-a9c1-0000f80367c1");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);
            
            cls = new ClassType();
            cls.m_name = CLS_CLASSSTORE;
            cls.m_guid = new System.Guid("bf967a84-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_OU;
            cls.m_guid = new System.Guid("bf967aa5-0de6-11d0-a285-00aa003049e2");
            // The only entry given AttributeType.OU as its RDN attribute; all others use
            // CommonName or, in three cases, AttributeType.Unknown.
            cls.m_rdn = AttributeType.OU;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_MSSFU30DOMAININFO;
            cls.m_guid = new System.Guid("36297dce-656b-4423-ab65-dabb2770819e");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_COUNTRY;
            cls.m_guid = new System.Guid("bf967a8c-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_ORGANIZATION;
            cls.m_guid = new System.Guid("bf967aa3-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_POSIXACCOUNT;
            cls.m_guid = new System.Guid("ad44bb41-67d5-4d88-b575-7b20674e76d8");
            // This and the posixGroup entry below, together with the unknown entry, are the three
            // registered with AttributeType.Unknown as their RDN attribute.
            cls.m_rdn = AttributeType.Unknown;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_POSIXGROUP;
            cls.m_guid = new System.Guid("2a9350b8-062c-4ed0-9903-dde10d06deba");
            cls.m_rdn = AttributeType.Unknown;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_SECURITY_PRINCIPAL;
            cls.m_guid = new System.Guid("bf967ab0-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_FOREIGN_SECURITY_PRINCIPAL;
            cls.m_guid = new System.Guid("89e31c12-8530-11d0-afda-00c04fd930c9");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_MSMQ_MIGRATED_USER;
            cls.m_guid = new System.Guid("50776997-3c3d-11d2-90cc-00c04fd91ab1");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_SAM_DOMAIN_BASE;
            cls.m_guid = new System.Guid("bf967a91-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_SITE;
            cls.m_guid = new System.Guid("bf967ab3-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);
            
            cls = new ClassType();
            cls.m_name = CLS_DISPLAY_SPECIFIER;
            cls.m_guid = new System.Guid("e0fa1e8a-9b45-11d0-afdd-00c04fd930c9");
            cls.m_rdn = AttributeType.CommonName;  
            g_classesByName.Add(cls.m_name, cls);
            g_classesBySchemaId.Add(cls.m_guid, cls);

            cls = new ClassType();
            cls.m_name = CLS_SERVER;
            cls.m_guid = new System.Guid("bf967a92-0de6-11d0-a285-00aa003049e2");
            cls.m_rdn = AttributeType.CommonName;
            g_classesByName.Add(cls.m_name, cls);
            // After this block both maps hold 35 entries, one per name constant above.
            g_classesBySchemaId.Add(cls.m_guid, cls);            
        }

        /// <summary>
        /// Parameterless constructor used by the static constructor, which then sets the fields
        /// directly; a derived type calling it must set m_name itself, since GetHashCode and
        /// ToString read it.
        /// </summary>
        protected ClassType()
        {

        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Serialization context.</param>
        protected ClassType(SerializationInfo info, StreamingContext context)
        {
            // Same guard as GetObjectData; a null info stops restoration before any field is read.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Keys match those written in GetObjectData; renaming one on either side stops data
            // written with the other from being read.
            m_name = info.GetString("ClassType::m_name");
            // The GUID travels as a string from Guid.ToString and is parsed back here, so a
            // missing or malformed value makes deserialization throw.
            m_guid = new Guid(info.GetString("ClassType::m_guid"));
            // The result is a new object, not the registered one; it still equals the registered
            // entry of the same name through Equals, == and GetHashCode.
            m_rdn = (AttributeType)info.GetValue("ClassType::m_rdn", typeof(AttributeType));            
        }

        #endregion

        #region Methods       

        #region overriding

        /// <summary>
        /// Override of default.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Stays false for null and for objects of any other type, since the is test fails for
            // both.
            bool rt = false;
            if (obj is ClassType)
            {
                ClassType cls = (ClassType)obj;

                // String == is ordinal and case-sensitive, unlike the name map: an instance whose
                // name is "User" would not equal the registered "user".
                rt = (this.m_name == cls.m_name);
            }
            return rt;
        }

        /// <summary>
        /// Get schema class by name.
        /// </summary>
        /// <param name="name">Schema entry name to search for.</param>
        /// <returns>The schema entry or null if no entry found.</returns>
        internal static ClassType Get(string name)
        {
            ClassType entry;
            // The boolean from TryGetValue is ignored because on a miss the out value is null,
            // which is then returned. A null name makes the dictionary throw
            // ArgumentNullException. Matching ignores case, so Get("Computer") returns the
            // Computer instance.
            g_classesByName.TryGetValue(name, out entry);
            return entry;
        }

        /// <summary>
        /// Get schema class by id.
        /// </summary>
        /// <param name="schemaId">Schema id to search for.</param>
        /// <returns>The schema entry or null if no entry found.</returns>
        internal static ClassType Get(Guid schemaId)
        {
            ClassType entry;
            // On a miss the result is null, so callers must check it before use.
            if (!g_classesBySchemaId.TryGetValue(schemaId, out entry))
            {
                entry = null;
            }
            return entry;
        }

        /// <summary>
        /// Get all classes.
        /// </summary>
        /// <returns>A collection of all classes.</returns>
        internal static ICollection<ClassType> GetClasses()
        {
            // Returns the dictionary's live Values view, not a copy; it reflects the 35 registered
            // entries, and its Add and Remove throw NotSupportedException, so callers cannot
            // change the registry through it.
            return g_classesByName.Values;
        }

        /// <summary>
        /// Get hash code of this class.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes the same field Equals compares, so instances equal by Equals get equal hash
            // codes and behave correctly as keys in hash-based collections.
            return m_name.GetHashCode();
        }

        protected static string GetName(ClassType cls)
        {
            // Goes through the Name property; a null cls throws NullReferenceException.
            return cls.Name;
        }

        #endregion

        #region overriding

        /// <summary>
        /// Compare tow ClassType for equality.
        /// </summary>
        /// <param name="cls1">First class of comparison.</param>
        /// <param name="cls2">Second class of comparison.</param>
        /// <returns>true if they are the same class, otherwise false.</returns>
        public static bool operator == (ClassType cls1, ClassType cls2)
        {
            bool same;
            // ReferenceEquals is used instead of == so the null tests do not recurse into this
            // operator.
            bool empty1 = ReferenceEquals(cls1, null);
            bool empty2 = ReferenceEquals(cls2, null);

            if (empty1 || empty2)
            {
                // Worked cases: both null gives true; exactly one null gives false.
                same = (empty1 && empty2);
            }
            else
            {
                // Both present: the same ordinal name comparison as Equals, e.g. ClassType.User ==
                // ClassType.Get("USER") is true because both are the entry named "user".
                same = (cls1.Name == cls2.Name);
            }
            return same;
        }

        /// <summary>
        /// Compare tow ClassType for equality.
        /// </summary>
        /// <param name="cls1">First class of comparison.</param>
        /// <param name="cls2">Second class of comparison.</param>
        /// <returns>false if they are the same class, otherwise true.</returns>
        public static bool operator !=(ClassType cls1, ClassType cls2)
        {
            bool different;
            
            bool empty1 = ReferenceEquals(cls1, null);
            bool empty2 = ReferenceEquals(cls2, null);

            if (empty1 || empty2)
            {
                // Mirror of ==: exactly one null gives true and both null gives false, so this
                // operator always returns the negation of ==.
                different = (!empty1 || !empty2);
            }
            else
            {
                // Names are compared ordinally, matching == and Equals.
                different = (cls1.Name != cls2.Name);
            }
            return different;
        }

        #region ISerializable

        /// <summary>
        /// Implements method from interface System.Runtime.Serialization.ISerializable.GetObjectData method. Populates a
        /// System.Runtime.Serialization.SerializationInfo with the data needed to
        /// serialize the target object.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
        /// <param name="context">The probable destination for this serialization.</param>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Explicit interface implementation, reachable only through an ISerializable
            // reference, as a formatter uses it; the null check matches the deserialization
            // constructor.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Writes the three fields under the keys the deserialization constructor reads. The
            // GUID goes as its string form and the RDN attribute as an object of declared type
            // AttributeType.
            info.AddValue("ClassType::m_name", m_name);
            info.AddValue("ClassType::m_guid", m_guid.ToString());
            info.AddValue("ClassType::m_rdn", m_rdn, typeof(AttributeType));            
        }

        #endregion ISerializable

        #region Object

        /// <summary>
        /// Override of default method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the registered name, e.g. "organizationalUnit" for ClassType.OU, so
            // formatting an instance shows its directory class name.
            return this.Name;
        }

        #endregion Object

        #endregion overriding
       
        #endregion Methods
    }
}
