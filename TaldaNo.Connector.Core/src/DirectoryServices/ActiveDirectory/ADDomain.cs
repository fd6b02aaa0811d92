/*
 * Represents one Active Directory domain naming context and looks up facts about it on demand: its
 * default and PDC-emulator domain controllers, its domain controller list, its well-known
 * containers, its parent domain, its MIT trusts and its trust relationships. Most getters search
 * the directory only on first access and keep the result in a field, so later calls return the
 * same value for the life of the object. Well-known containers and trust relationships are read
 * through the default domain controller, which can be given at creation, set through the setter
 * after a naming-context check, or resolved from the forest by DNS root. Trust relationships feed
 * two lookup maps, one by name and one by SID, and both are built in the same pass. Serialization
 * writes part of the cached state under prefixed keys, and the matching constructor reads it back.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;

namespace TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory
{
    /// <summary>
    ///     Active Directory domain
    /// </summary>
    [Serializable]
    public class ADDomain : NamingContext
    {
        /// <summary>
        ///     Computers container object's objectGUID
        /// </summary>
        private const string GUID_COMPUTERS_CONTAINER = "aa312825768811d1aded00c04fd8d5cd";

        /// <summary>
        ///     Users container object's objectGUID
        /// </summary>
        private const string GUID_USERS_CONTAINER = "a9d1ca15768811d1aded00c04fd8d5cd";

        /// <summary>
        ///     System container object's objectGUID
        /// </summary>
        private const string GUID_SYSTEM_CONTAINER = "ab1d30f3768811d1aded00c04fd8d5cd";

        /// <summary>
        /// Bit of a crossRef object's systemFlags that marks the referenced naming context as a
        /// domain. ParentDomain uses it in its search filter and IsDomain uses it as a mask.
        /// </summary>
        internal const uint MASK_SYSTEM_FLAGS_DOMAIN = 0x00000002;
        /// <summary>
        /// Host name of the default domain controller, filled by the getter, the setter or the
        /// CreateInstance overload that takes a server host name.
        /// </summary>
        private string m_dc = null;
        private string m_pdc = null;
        /// <summary>
        /// Lazily built, read-only caches; null means "not searched yet", and an empty list means
        /// "searched, nothing found".
        /// </summary>
        private ICollection<string> m_domainControllers = null;
        private ICollection<string> m_mitTrusts = null;
        private DirectoryObject m_systemContainer = null;
        private DirectoryObject m_computersContainer = null;
        private DirectoryObject m_usersContainer = null;
        private ADDomain m_parentDomain = null;
        /// <summary>
        /// Records that the parent lookup has run, so a root domain whose parent is null does not
        /// trigger the crossRef search again on every access.
        /// </summary>
        private bool m_isParentDomainLoaded = false;
        /// <summary>
        /// Trust data is not serialized, so after deserialization these fields start null and are
        /// rebuilt on first use.
        /// </summary>
        private IEnumerable<ADTrustRelation> m_trustRelations = null;
        private Dictionary<string, ADDomain> m_trustedNameMap = null;
        private Dictionary<SecurityIdentifier, ADDomain> m_trustedSidMap = null;

        /// <summary>
        ///     Container (wellKnownObject) of computer accounts
        /// </summary>
        public DirectoryObject ComputersContainer
        {
            // The first access binds through GetWellKnownObject on the default domain controller,
            // and later accesses reuse the same DirectoryObject, which Dispose releases.
            get
            {
                if (m_computersContainer == null)
                {
                    // "Use the GUID in binding strings to browse the corresponding
                    // object. If the parent naming context is not included in
                    // the binding string, the GUID is resolved in the default
                    // domain of the server used for binding."
                    // http://msdn.microsoft.com/en-us/library/ms677612(VS.85).aspx

                    m_computersContainer = GetWellKnownObject(GUID_COMPUTERS_CONTAINER);
                }

                return m_computersContainer;
            }
        }

        /// <summary>
        ///     Gets or sets the default domain controller
        /// </summary>
        public string DefaultDomainController
        {
            get
            {
                // The value is resolved once from the forest using the domain's DNS root and then
                // kept, so a later change of server in the forest is not seen.
                if (m_dc == null)
                {
                    // ここに来るのは DirectoryObject が DomainController 以外の場合
                    DomainController dc = (DomainController) Forest.GetServer(DnsRoot);
                    m_dc = dc.ServerHostName;
                }

                return m_dc;
            }

            set
            {
                // The value is first resolved to a server and checked against this domain before
                // it is accepted, so a controller of another domain cannot become the default.
                DomainController dc = (DomainController)Forest.GetServer(value);
                string ncName;
                Exception error = null;
                try
                {
                    // The server's defaultNamingContext must equal this domain's NCName for the
                    // change to be accepted.
                    ncName = (string)dc.RootDse.Properties[AttributeType.DefaultNamingContext];
                }
                catch (TrinidadException e)
                {
                    Log.Verbose("ディレクトリオブジェクトの RootDSE の取得に失敗しました。IP アドレス : {0}, Message : {1}",
                        value, e.Message);
                    // The failure is kept so it can be attached as the inner exception of the
                    // ArgumentException below, and ncName is set to null so the comparison fails.
                    error = e;
                    ncName = null;
                }

                // A server of a different domain, or one whose RootDSE could not be read (ncName
                // is null), both end here and leave m_dc unchanged.
                if (!NCName.Equals(ncName))
                {
                    throw new ArgumentException(string.Format("Cannot change default domain controller of '{0}' to '{1}'",
                        ToString(), value), error);
                }

                // The stored value is the server's host name and not the caller's string, so an IP
                // address passed in becomes a host name.
                m_dc = dc.ServerHostName;
            }
        }

        /// <summary>
        ///     Gets the domain controllers of this domain
        /// </summary>
        public ICollection<string> DomainControllers
        {
            get
            {
                // The list is computed once; domain controllers added or removed later are not
                // seen by this instance.
                if (m_domainControllers == null)
                {
                    List<string> dcList = new List<string>();
                    // SERVER_TRUST_ACCOUNT
                    SearchFilter filter = SearchFilter.And(
                        SearchFilter.IsClass(ClassType.Computer),
                        SearchFilter.BitwiseAnd(AttributeType.UserAccountControl, 0x2000u));
                    // The subtree search of the domain loads only dnsHostName, the one attribute
                    // read below.
                    using (IDirectoryObjectCollection col = this.DirectoryObject.Find(SearchScope.Subtree, filter, AttributeType.DnsHostName))
                    {
                        foreach (DirectoryObject dc in col)
                        {
                            string dnsHostName = (string)dc.Properties[AttributeType.DnsHostName];
                            // Accounts with no DNS host name are skipped, so the list can be
                            // shorter than the number of matching computer objects.
                            if (!string.IsNullOrEmpty(dnsHostName))
                            {
                                dcList.Add(dnsHostName);
                            }
                        }
                    }

                    m_domainControllers = dcList.AsReadOnly();
                }

                return m_domainControllers;
            }
        }

        private ADForest Forest
        {
            get
            {
                // Casts the owning directory service; an ADDomain must belong to an ADForest, or
                // every member that uses Forest throws InvalidCastException.
                return (ADForest) DirectoryService;
            }
        }

        /// <summary>
        ///     Gets the functionality level (mode) of this domain
        /// </summary>
        public FunctionalityLevel Functionality
        {
            get
            {
                // Nothing is cached here, so every call reads the domain object's properties
                // again.
                int mode;
                IDictionary<AttributeType, ValueCollection> props = this.DirectoryObject.Properties;
                if (props.ContainsKey(AttributeType.MSDSBehaviorVersion))
                {
                    // Windows 2003 Interim 以降
                    mode = (int) props[AttributeType.MSDSBehaviorVersion];
                }
                else
                {
                    // Windows 2000 Mixed/Native
                    mode = 0;
                }

                // A missing behavior version maps to 0 (Windows2000NativeMode), which is then
                // split into mixed or native by nTMixedDomain; for example a version of 2 returns
                // Windows2003Mode without reading nTMixedDomain.
                FunctionalityLevel level = (FunctionalityLevel) mode;
                if (level == FunctionalityLevel.Windows2000NativeMode
                    || level == FunctionalityLevel.Windows2000MixedMode)
                {
                    // nTMixedDomain equal to 1 gives Windows2000MixedMode, and any other value
                    // gives Windows2000NativeMode.
                    level = (int) props[AttributeType.NTMixedDomain] == 1
                        ? FunctionalityLevel.Windows2000MixedMode
                        : FunctionalityLevel.Windows2000NativeMode;
                }

                return level;
            }
        }

        /// <summary>
        ///     DNS name of the domain using MIT (non-Windows Kerberos) trusts
        /// </summary>
        public ICollection<string> MitTrusts
        {
            get
            {
                // Built once from trustedDomain objects under the System container, which itself
                // is resolved through the default domain controller.
                if (m_mitTrusts == null)
                {
                    List<string> mitTrustList = new List<string>();
                    // Decimal string of this value is compared to trustType, because EqualityMatch
                    // takes a string here.
                    uint trustTypeMit = 3;
                    SearchFilter filter = SearchFilter.And(SearchFilter.IsClass(ClassType.TrustedDomain),
                        SearchFilter.EqualityMatch(AttributeType.TrustType, trustTypeMit.ToString()));
                    using (IDirectoryObjectCollection col = SystemContainer.Find(SearchScope.Subtree, filter, AttributeType.TrustPartner))
                    {
                        foreach (DirectoryObject obj in col)
                        {
                            string mitTrust = (string)obj.Properties[AttributeType.TrustPartner];

                            // Entries with an empty trustPartner are skipped.
                            if (! string.IsNullOrEmpty(mitTrust))
                            {
                                mitTrustList.Add(mitTrust);
                            }
                        }
                    }

                    m_mitTrusts = mitTrustList.AsReadOnly();
                }

                return m_mitTrusts;
            }
        }

        /// <summary>
        ///     Gets the parent of this domain
        /// </summary>
        public override NamingContext Parent
        {
            get
            {
                // Parent naming context of a domain is resolved only through ParentDomain, so
                // callers of the base type also receive the cached ADDomain or null.
                return ParentDomain;
            }
        }

        /// <summary>
        ///     Gets the parent domain of this domain
        /// </summary>
        public ADDomain ParentDomain
        {
            get
            {
                // Both checks are needed: a null m_parentDomain alone cannot tell "not looked up
                // yet" from "looked up and this domain has no parent".
                if (m_parentDomain == null && !m_isParentDomainLoaded)
                {
                    // When the base class already holds a parent, it is reused below; otherwise
                    // the forest configuration is searched.
                    if (base.Parent == null)
                    {
                        // cache not hit, search for the cross reference
                        string trustParent;
                        uint flag = ADDomain.MASK_SYSTEM_FLAGS_DOMAIN;

                        // Matches the one crossRef that describes this domain: a crossRef whose
                        // systemFlags has the domain bit and whose nCName equals this NCName.
                        SearchFilter filter = SearchFilter.And(
                            SearchFilter.IsClass(ClassType.CrossRef),
                            SearchFilter.BitwiseAnd(AttributeType.SystemFlags, flag),
                            SearchFilter.EqualityMatch(AttributeType.NCName, NCName));
                        using (IDirectoryObjectCollection col = Forest.ConfigurationContainer.Find(
                            SearchScope.Subtree, filter, AttributeType.DnsRoot, AttributeType.NCName, AttributeType.TrustParent))
                        {
                            using (DirectoryObject obj = col.FirstOne())
                            {
                                // trustParent of this domain's crossRef holds the DN of the parent
                                // domain's crossRef; with no matching crossRef, obj is null and
                                // trustParent stays null.
                                trustParent = (string) obj?.Properties[AttributeType.TrustParent];
                            }

                            if (! string.IsNullOrEmpty(trustParent))
                            {
                                // The parent's crossRef is fetched by DN and turned into a new
                                // ADDomain through CreateInstance, so that instance reads its own
                                // trustParent and may resolve further up the tree.
                                using (var crossref = Forest.GetDirectoryObject(DistinguishedName.Get(trustParent)))
                                {
                                    if (crossref != null)
                                    {
                                        m_parentDomain = CreateInstance(Forest, crossref);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // cache hit
                        m_parentDomain = base.Parent as ADDomain;
                    }

                    // Set on every branch, including when no parent was found, so the search runs
                    // at most once per instance.
                    m_isParentDomainLoaded = true;
                }

                return m_parentDomain;
            }
        }

        /// <summary>
        ///     Gets the domain controller holding the PDC Emulator role
        /// </summary>
        public string PrimaryDomainController
        {
            get
            {
                if (m_pdc == null)
                {
                    // fsmoRoleOwner of the domain object is the DN of the role owner's NTDS
                    // Settings object; the parent of that object is the server object that carries
                    // dNSHostName.
                    DistinguishedName fsmoRoleOwner = (DistinguishedName) this.DirectoryObject.Properties[AttributeType.FsmoRoleOwner];
                    using (DirectoryObject dso = this.DirectoryService.GetDirectoryObject(fsmoRoleOwner))
                    {
                        // Any missing link leaves m_pdc null, and because null means "not loaded",
                        // the next access repeats the lookup.
                        if (dso != null && dso.IsExists && dso.Parent != null && dso.Parent.IsExists)
                        {
                            m_pdc = (string) dso.Parent.Properties[AttributeType.DnsHostName];
                        }
                    }
                }

                return m_pdc;
            }
        }

        /// <summary>
        ///     Container (wellKnownObject) for system objects (trustedDomain, ...)
        /// </summary>
        public DirectoryObject SystemContainer
        {
            get
            {
                if (m_systemContainer == null)
                {
                    m_systemContainer = GetWellKnownObject(GUID_SYSTEM_CONTAINER);
                }

                return m_systemContainer;
            }
        }

        /// <summary>
        /// Built together with TrustedDomainSidMap by InitTrustMap, so whichever map is read first
        /// builds both.
        /// </summary>
        internal IDictionary<string, ADDomain> TrustedDomainNameMap
        {
            get
            {
                if (m_trustedNameMap == null)
                {
                    InitTrustMap();
                }

                return m_trustedNameMap;
            }
        }

        internal IDictionary<SecurityIdentifier, ADDomain> TrustedDomainSidMap
        {
            get
            {
                if (m_trustedSidMap == null)
                {
                    InitTrustMap();
                }

                return m_trustedSidMap;
            }
        }

        /// <summary>
        ///     Gets the trust relationships of this domain
        /// </summary>
        public virtual IEnumerable<ADTrustRelation> TrustRelations
        {
            get
            {
                if (m_trustRelations == null)
                {
                    // Cached once, even when GetAllTrustRelations caught an error and returned an
                    // empty or partial list.
                    m_trustRelations = GetAllTrustRelations();
                }

                return m_trustRelations;
            }
        }

        /// <summary>
        ///     Container (wellKnownObject) of user accounts
        /// </summary>
        public DirectoryObject UsersContainer
        {
            get
            {
                if (m_usersContainer == null)
                {
                    m_usersContainer = GetWellKnownObject(GUID_USERS_CONTAINER);
                }

                return m_usersContainer;
            }
        }

        /// <summary>
        /// cachedTrustParentDN is passed to the base class, which uses it to supply base.Parent for
        /// ParentDomain.
        /// </summary>
        protected ADDomain(DirectoryService ds, string ncName, string dnsRoot, string cachedTrustParentDN)
            : base(ds, ncName, dnsRoot, cachedTrustParentDN)
        {
        }

        /// <summary>
        /// Field keys must stay identical to those written in GetObjectData; m_pdc, the trust
        /// relations and the trust maps are not restored, so they are looked up again on demand.
        /// </summary>
        protected ADDomain(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            m_dc = info.GetString("ADDomain::m_dc");
            m_domainControllers = (ICollection<string>) info.GetValue("ADDomain::m_domainControllers", typeof(ICollection<string>));
            m_mitTrusts = (ICollection<string>) info.GetValue("ADDomain::m_mitTrusts", typeof(ICollection<string>));
            m_systemContainer = (DirectoryObject) info.GetValue("ADDomain::m_systemContainer", typeof(DirectoryObject));
            m_computersContainer = (DirectoryObject) info.GetValue("ADDomain::m_computersContainer", typeof(DirectoryObject));
            m_usersContainer = (DirectoryObject) info.GetValue("ADDomain::m_usersContainer", typeof(DirectoryObject));
            m_parentDomain = (ADDomain) info.GetValue("ADDomain::m_parentDomain", typeof(ADDomain));
            m_isParentDomainLoaded = info.GetBoolean("ADDomain::m_isParentDomainLoaded");
        }

        internal static ADDomain CreateInstance(DirectoryService ds, DirectoryObject crossRef)
        {
            string ncName = (string) crossRef.Properties[AttributeType.NCName];
            string dnsRoot = (string) crossRef.Properties[AttributeType.DnsRoot];
            string trustParent = (string) crossRef.Properties[AttributeType.TrustParent];
            
            // A crossRef with no trustParent marks a root domain, so the parent is marked as
            // loaded (with null) and ParentDomain never searches for it.
            return new ADDomain(ds, ncName, dnsRoot, trustParent) { m_isParentDomainLoaded = string.IsNullOrEmpty (trustParent) };
        }

        internal static ADDomain CreateInstance(DirectoryService ds, string ncName, string dnsRoot)
        {
            // No trust parent and no default domain controller are set here, so both are resolved
            // lazily on first use.
            return new ADDomain(ds, ncName, dnsRoot, null);
        }

        internal static ADDomain CreateInstance(DirectoryService ds, string ncName, string dnsRoot, string serverHostName)
        {
            // The given host name becomes the default domain controller directly, without the
            // naming-context check the setter performs.
            return new ADDomain(ds, ncName, dnsRoot, null) { m_dc = serverHostName };
        }

        protected override void Dispose(bool isDisposing)
        {
            // always called from derived class, no need to check
            lock (this)
            {
                // No need to check for recursive dispose.
                // No harm indirectly calling Dispose multiple times.

                // IDisposable objects have an opportunity to release resources
                if (!HasDisposed && isDisposing)
                {
                    // Only objects this instance created and cached are disposed; each container
                    // is bound on first access, so an unread container is still null here.
                    if (m_systemContainer != null)
                    {
                        m_systemContainer.Dispose();
                    }

                    if (m_computersContainer != null)
                    {
                        m_computersContainer.Dispose();
                    }

                    if (m_usersContainer != null)
                    {
                        m_usersContainer.Dispose();
                    }

                    if (m_parentDomain != null)
                    {
                        m_parentDomain.Dispose();
                    }
                }

                // Runs whether or not the cached objects were released above, so the base class
                // always gets its own chance to clean up.
                base.Dispose(isDisposing);
            }
        }

        internal IEnumerable<ADTrustRelation> GetAllTrustRelations()
        {
            List<ADTrustRelation> list = new List<ADTrustRelation>();
            // Looks up per-domain connection settings by NCName; when none exist, data is null and
            // the username and password passed on are null.
            ADForest.ADConfigurationData data = (this.DirectoryService.Configuration as ADForest.ConfigurationImpl)[NCName];
            // The trust query is bound to the default domain controller, which resolves it on
            // first use if it is not already known.
            DirectoryContext dc = new DirectoryContext(DirectoryContextType.DirectoryServer, DefaultDomainController, data?.Username, data?.Password);
            try
            {
                foreach (TrustRelationshipInformation tr in Domain.GetDomain(dc).GetAllTrustRelationships())
                {
                    bool isIgnore = false;

                    // Instance-level ignore list of the forest, compared with the trust target
                    // name without regard to case.
                    if (Forest.IgnoredTrusts != null)
                    {
                        foreach (string ignored in Forest.IgnoredTrusts)
                        {
                            if (tr.TargetName.Equals(ignored, StringComparison.OrdinalIgnoreCase))
                            {
                                isIgnore = true;
                                break;
                            }
                        }
                    }

                    // Static domain ignore list, checked only when the trust was not already
                    // ignored; both lists use case-insensitive comparison.
                    if (!isIgnore && ADForest.IgnoredDomains != null && ADForest.IgnoredDomains.Contains(tr.TargetName, StringComparer.OrdinalIgnoreCase))
                    {
                        isIgnore = true;
                    }

                    if (!isIgnore)
                    {
                        list.Add(new ADTrustRelation(tr, this));
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Verbose("DNS 名でトラストリレーションを取得できませんでした。DNS 名: {0}, Message: {1}", DnsRoot, e.Message);
            }
            catch (AuthenticationException e)
            {
                Log.Verbose("DNS 名でトラストリレーションを取得できませんでした。DNS 名: {0}, Message: {1}", DnsRoot, e.Message);
            }
            catch (ServerNotOperationalException e)
            {
                Log.Verbose("DNS 名でトラストリレーションを取得できませんでした。DNS 名: {0}, Message: {1}", DnsRoot, e.Message);
            }
            catch (ActiveDirectoryServerDownException e)
            {
                Log.Verbose("DNS 名でトラストリレーションを取得できませんでした。DNS 名: {0}, Message: {1}", DnsRoot, e.Message);
            }
            catch (ActiveDirectoryOperationException e)
            {
                Log.Verbose("DNS 名でトラストリレーションを取得できませんでした。DNS 名: {0}, Message: {1}", DnsRoot, e.Message);
            }
            catch (ActiveDirectoryObjectNotFoundException e)
            {
                Log.Verbose("DNS 名でトラストリレーションを取得できませんでした。DNS 名: {0}, Message: {1}", DnsRoot, e.Message);
            }

            return list;
        }

        /// <summary>
        ///     Sets the object data to be serialized
        /// </summary>
        /// <param name="info">
        ///     The <see cref="T:System.Runtime.Serialization.SerializationInfo" />
        ///     to populate with data
        /// </param>
        /// <param name="context">The destination for this serialization</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Keys carry the ADDomain:: prefix so they do not clash with the keys the base class
            // writes into the same SerializationInfo.
            info.AddValue("ADDomain::m_dc", m_dc);
            info.AddValue("ADDomain::m_domainControllers", m_domainControllers, typeof(ICollection<string>));
            info.AddValue("ADDomain::m_mitTrusts", m_mitTrusts, typeof(ICollection<string>));
            info.AddValue("ADDomain::m_systemContainer", m_systemContainer, typeof(DirectoryObject));
            info.AddValue("ADDomain::m_computersContainer", m_computersContainer, typeof(DirectoryObject));
            info.AddValue("ADDomain::m_usersContainer", m_usersContainer, typeof(DirectoryObject));
            info.AddValue("ADDomain::m_parentDomain", m_parentDomain, typeof(ADDomain));
            info.AddValue("ADDomain::m_isParentDomainLoaded", m_isParentDomainLoaded);

            // The base class writes its own state after this class, into the same info.
            base.GetObjectData(info, context);
        }

        private DirectoryObject GetWellKnownObject(string guid)
        {
            // "Use the GUID in binding strings to browse the corresponding
            // object. If the parent naming context is not included in
            // the binding string, the GUID is resolved in the default
            // domain of the server used for binding."
            // http://msdn.microsoft.com/en-us/library/ms677612(VS.85).aspx

            string domainNC = DirectoryObject.DN.ToString();
            // The bind always goes through the default domain controller, which resolves it on
            // first use if it is not already known.
            DomainController dc = (DomainController) Forest.GetServer(DefaultDomainController);
            return dc.GetDirectoryObject(string.Format("<WKGUID={0},{1}>", guid, domainNC));
        }

        private void InitTrustMap()
        {
            // Name keys are compared without regard to case, so "Corp.Example.com" and
            // "corp.example.com" find the same domain.
            Dictionary<string, ADDomain> name = new Dictionary<string, ADDomain>(StringComparer.OrdinalIgnoreCase);
            Dictionary<SecurityIdentifier, ADDomain> sid = new Dictionary<SecurityIdentifier, ADDomain>();
            foreach (ADTrustRelation tr in this.TrustRelations)
            {
                // Trusts of type Kerberos are left out of both maps, and every other trust type is
                // added to both.
                if (tr.TrustType != System.DirectoryServices.ActiveDirectory.TrustType.Kerberos)
                {
                    // Dictionary.Add throws ArgumentException on a duplicate key, so two relations
                    // with the same target name or SID stop the build, and neither field is
                    // assigned.
                    name.Add(tr.TargetDomain.ToString(), tr.TargetDomain);
                    sid.Add(tr.TargetSid, tr.TargetDomain);
                }
            }

             // Both maps are assigned only after the loop completes, so the two getters never see
             // one map built and the other still null.
             m_trustedNameMap = name;
             m_trustedSidMap = sid;
        }

        internal static bool IsDomain(DirectoryObject crossRefObj)
        {
            AttributeType attrFlags = AttributeType.SystemFlags;
            // systemFlags is read as int and masked with the domain bit; for example systemFlags 3
            // gives 3 & 2 = 2, so true, while 1 gives 0, so false.
            return (((int) crossRefObj.Properties[attrFlags] & ADDomain.MASK_SYSTEM_FLAGS_DOMAIN) != 0);
        }

        /// <summary>
        ///     Returns a string representation of this object
        /// </summary>
        /// <returns>DNS name</returns>
        public override string ToString()
        {
            // Turns the naming context into a dotted name: "DC=corp,DC=example,DC=com" becomes
            // "DC=corp.example.com" after the first Replace and "corp.example.com" after the
            // second.
            return NCName.Replace(",DC=", ".").Replace("DC=", string.Empty);
        }

        public void UsingDirectoryObject(DistinguishedName dn, AttributeType[] propertiesToLoad, Action<DirectoryObject> action)
        {
            // Searches this domain's subtree for an exact distinguishedName match, loading only
            // the requested attributes.
            using (IDirectoryObjectCollection objs = this.DirectoryObject.Find(SearchScope.Subtree,
                SearchFilter.EqualityMatch(AttributeType.DistinguishedName, dn.ToString()),
                true, propertiesToLoad))
            {
                using (DirectoryObject obj = objs.FirstOne())
                {
                    // The object is disposed as soon as the action returns, so the action must not
                    // keep a reference to it.
                    action(obj);
                }
            }
        }

        public void UsingDirectoryObject(AdGuid adGuid, AttributeType[] propertiesToLoad, Action<DirectoryObject> action)
        {
            // The GUID is matched as its .NET byte array, which is the byte order in which
            // objectGUID is stored, so the search compares raw bytes.
            using (IDirectoryObjectCollection objs = this.DirectoryObject.Find(SearchScope.Subtree,
                SearchFilter.EqualityMatch(AttributeType.ObjectGuid, adGuid.Guid.ToByteArray()),
                true, propertiesToLoad))
            {
                using (DirectoryObject obj = objs.FirstOne())
                {
                    // As in the DN overload, the first match is handed to the action and disposed
                    // when the action returns.
                    action(obj);
                }
            }
        }

        /// <summary>
        ///     Domain functionality level (mode)
        /// </summary>
        public enum FunctionalityLevel
        {
            /// <summary>
            ///     Windows 2000 Mixed Mode
            /// </summary>
            Windows2000MixedMode = -1,

            /// <summary>
            ///     Windows 2000 Native Mode
            /// </summary>
            Windows2000NativeMode = 0,

            /// <summary>
            ///     Windows Server 2003 Interim Mode
            /// </summary>
            Windows2003InterimMode = 1,

            /// <summary>
            ///     Windows Server 2003 Mode
            /// </summary>
            Windows2003Mode = 2,

            /// <summary>
            ///     Windows Server 2008 Mode
            /// </summary>
            Windows2008Mode = 3
        }
    }
}
