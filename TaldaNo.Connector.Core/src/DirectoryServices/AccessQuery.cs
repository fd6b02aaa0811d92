using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    ///     Define logic of NTAccess calculation
    /// </summary>
    internal class AccessQuery
    {
        #region methods

        internal AccessQuery()
        {
        }

        /// <summary>
        ///     search specified query string based on DACL rule
        /// </summary>
        /// <param name="right"></param>
        /// <param name="classType"></param>
        /// <param name="objectType"></param>
        /// <param name="inheritedObjectType"></param>
        /// <param name="scope"></param>
        /// <param name="aces"></param>
        /// <returns></returns>
        private static bool AccessCheck(
            ActiveDirectoryRights right,
            Guid classType,
            Guid objectType,
            Guid inheritedObjectType,
            AccessScope scope,
            Ace[] aces)
        {
            var requestedRights = right;
            // Tracks, per right bit, the scope still to be granted; bits not requested stay at
            // zero.
            var scopeWithBit = new AccessScope[32];

            // Example: requesting ReadProperty | WriteProperty sets entries 4 and 5 to the
            // requested scope.
            for (var i = 0; i < 32; i++)
                if (((1 << (i & 31)) & (int)requestedRights) > 0)
                    scopeWithBit[i] = scope;

            // Maps generic bits in each ACE to directory-specific rights, so GenericRead counts as
            // the specific read rights it stands for.
            var genericMapping = GenericRights;

            var accessAllowed = false;

            // ACEs must arrive in canonical order: the first matching deny or the moment every
            // requested bit is covered ends the walk, so order decides the outcome.
            foreach (var ace in aces)
            {
                // Replace any generic rights in the ACE with specific rights
                var allowCopyOfRights = (uint)ace.ActiveDirectoryRights;
                // Works on a copy so the ACE's own mask is left unchanged.
                NativeMethods.MapGenericMask(ref allowCopyOfRights, ref genericMapping);

                // Look for allowed bits in this ACE
                var commonRights = (ActiveDirectoryRights)(allowCopyOfRights & (uint)requestedRights);
                if (commonRights == 0)
                    continue;

                var stopCheckingAces = false;
                // There were common bits, so go check them
                for (var i = 0; i < 32; i++)
                {
                    var currentBit = (ActiveDirectoryRights)(1 << (i & 31));
                    var commonScope = ace.Scope & scopeWithBit[i];
                    // A bit is only considered when this ACE grants it, covers part of the
                    // still-needed scope, and matches the object type and the inherited object
                    // type or object class.
                    if ((((int)currentBit & (int)commonRights) <= 0 || commonScope <= 0) ||
                        !IsObjectTypeMatch(ace.ObjectType, objectType) ||
                        (!IsObjectTypeMatch(ace.InheritedObjectType, inheritedObjectType) &&
                         !IsObjectTypeMatch(ace.InheritedObjectType, classType)))
                        continue;

                    // Any type other than Deny is handled as allow.
                    if (ace.AccessControlType != AccessControlType.Deny)
                    {
                        // ACCESS_ALLOWED_ACE_TYPE
                        scopeWithBit[i] &= ~commonScope;

                        // A right is only cleared once every scope requested for it has been
                        // covered, possibly by several ACEs.
                        if (scopeWithBit[i] == 0)
                            requestedRights &= ~currentBit;

                        if (requestedRights == 0)
                        {
                            stopCheckingAces = true;
                            accessAllowed = true;
                            // available right is claimed
                            break;
                        }
                        continue;
                    }
                    // ACCESS_DENIED_ACE_TYPE
                    accessAllowed = false;
                    // found a matching DENY match
                    stopCheckingAces = true;
                    break;
                }

                if (stopCheckingAces)
                    break;
            }

            // Success also needs every scope entry cleared; running out of ACEs with rights still
            // outstanding is a refusal.
            if (requestedRights == 0 && !scopeWithBit.Any(scp => (uint) scp != 0))
                return accessAllowed;

            return false;
        }

        /// <summary>
        ///     This methods generates an AccessQuery object which can represent multiple
        ///     queries compounded by a logical "AND" action. In other words, each individual
        ///     query within the results of this method require all individual results of each
        ///     query to be true in order for the final results to be true
        /// </summary>
        /// <param name="queries">one or more queries to be performed compounded by an "AND"</param>
        /// <returns>
        ///     an AccessQuery object containing an AND relationship between all queries contained within the
        ///     parameters or to this method
        /// </returns>
        public static AccessQuery And(params AccessQuery[] queries)
        {
            // A null element is rejected up front; a null array itself throws from Array.Exists
            // instead.
            if (Array.Exists(queries, aq => aq == null))
                throw new ArgumentException("AccessQuery cannot be null.");

            var relation = new CompoundQuery();

            // Sub-queries are kept by reference, so later changes to them affect this compound
            // result.
            relation.m_subQueries.AddRange(queries);

            relation.m_relationDlg = relation.AndDelegate;

            return relation;
        }

        /// <summary>
        ///     Sets the set of <see cref="SecurityIdentifier" /> to be used to evaluate an NTAccess ACL. If the
        ///     query method has any access rights set using one of the SetAccessRights or SetObjectAccessRight methods, then
        ///     this query is performed using the token groups sids (the supplied sids) as the list of users
        ///     in the NTAccess evaluation. This method will not return true unless all required rights on
        ///     the <see cref="NTAuthEntry" />
        ///     base types serialized within the <see cref="AccessRight" /> class are satisfied by one or more of the
        ///     supplied sids, if the access rule is allowing like behavior, and all of the denial rights are
        ///     unsatisfied
        /// </summary>
        /// <param name="sids">An array of <see cref="Sid" /> to use during the query to build the access token</param>
        /// <returns>An instance of the AccessQuery class</returns>
        [Obsolete("Use SecurityIdentifier instead", false)]
        internal virtual AccessQuery ForPrincipals(Sid[] sids)
        {
            // Each legacy Sid is converted through its string form.
            var sidList = new List<SecurityIdentifier>();
            foreach (var curSid in sids)
                sidList.Add(new SecurityIdentifier(curSid.ToString()));

            return ForPrincipals(sidList.ToArray());
        }

        internal virtual AccessQuery ForPrincipals(SecurityIdentifier[] sids)
        {
            m_sids = sids;
            return this;
        }

        /// <summary>
        ///     static counterpart of <paramref name="SetAccessRight(AccessRight)" />
        /// </summary>
        /// <param name="rights"></param>
        /// <returns></returns>
        public static AccessQuery Get(params AccessRight[] rights)
        {
            return new AccessQuery().SetAccessRight(rights);
        }

        protected static Ace[] GetEffectiveAces(
            Ace[] aces, SecurityIdentifier selfSid, SecurityIdentifier[] sids, AccessScope[] scopes)
        {
            var result = new List<Ace>();

            // Trustees are compared by string form against the token group SIDs.
            var sidStrings = Array.ConvertAll(sids, sid => sid.ToString());

            foreach (var ace in aces)
                if (Array.Exists(sidStrings, ace.Trustee.ToString().Equals))
                    result.Add(ace);
                else if (selfSid != null && ace.Trustee.IsWellKnown(WellKnownSidType.SelfSid) &&
                         Array.Exists(sidStrings, selfSid.ToString().Equals))
                    result.Add(ace);
            aces = result.ToArray();
            result.Clear();

            // An ACE is kept if its scope overlaps any requested scope; duplicates are dropped.
            var accumulateScope = AccessScope.None;

            foreach (var scope in scopes)
                accumulateScope |= scope;

            foreach (var ace in aces.Where(ace => (ace.Scope & accumulateScope) != 0 && !result.Contains(ace)))
                result.Add(ace);

            return result.ToArray();
        }

        /// <summary>
        ///     Determines the associated query permission. This method is used after one
        ///     of the "FORxxx" methods have been used to specify the queryer
        /// </summary>
        /// <returns>
        ///     true when all of the <see cref="NTAuthEntry" />
        ///     of class <c>Satisfied/Unsatisfied</c> of the <see cref="AccessQuery" /> method calling
        ///     this method match the actions required by the query using the provided <see cref="Sid" />.
        ///     Non-optional satisfied actions evaluate to false since this information can not be evaluated
        ///     statically for a attribute set being modified.
        ///     See <see cref="ADSecurity.GetEntry" />
        /// </returns>
        public virtual bool IsAllowed()
        {
            // With no ACEs loaded the query reports allowed; with an empty ACE list it reports
            // denied.
            if (null == m_aces)
                return true;

            if (m_aces.Length == 0)
                return false;

            var rights = m_right.Rights;
            var objectTypes = m_right.ObjectTypes;
            var inheritedObjectTypes = m_right.InheritedObjectTypes;
            var scopes = m_right.Scopes;

            // Throws if no principals were supplied, since m_sids is then null.
            var isOwner = Array.Exists(m_sids, tokenGroup => tokenGroup.Equals(m_ownerSid));

            /// ntSecurityDescriptor for AD object has implicit grant for READ_CONTROL, WRITE_DAC, WRITE_OWNER
            /// for current user if user is Owner of the object.
            /// Security descriptor for other types has to provide implicit grant for READ_CONTROL for Owner.
            var implicitOwnerRights = ActiveDirectoryRights.ReadControl | ActiveDirectoryRights.WriteDacl |
                                      ActiveDirectoryRights.WriteOwner;

            var acesForQuery = GetEffectiveAces(m_aces, m_selfSid, m_sids, scopes);

            // An owner with no matching ACEs can still pass on implicit owner rights.
            if (!isOwner && acesForQuery.Length == 0)
                return false;

            var aces = MakeCanonical(acesForQuery);
            var allowed = true;

            for (var index = 0; index < rights.Length; index++)
            {
                var right = rights[index];
                var objectType = objectTypes[index];
                var inheritedObjectType = inheritedObjectTypes[index];
                var scope = scopes[index];

                // For an owner, the implicit owner bits of a right are granted and only its
                // other bits are checked.
                if (!isOwner || (right & implicitOwnerRights) == 0)
                    allowed = allowed && AccessCheck(right, m_objectClassType, objectType, inheritedObjectType,
                        scope,
                        aces);
                else if ((right & ~implicitOwnerRights) != 0)
                    allowed = allowed && AccessCheck(right & ~implicitOwnerRights, m_objectClassType, objectType,
                        inheritedObjectType,
                        scope,
                        aces);

                if (!allowed)
                    break;
            }

            return allowed;
        }

        internal static bool IsGuidAPropertySet(Guid guid)
        {
            // The empty GUID is never a property set and means 'any object type' for ACE matching.
            return guid != Guid.Empty && AttributeSet.Get(guid) != null;
        }

        internal static bool IsGuidContainedInPropertySet(Guid setGuid, Guid attrGuid)
        {
            return AttributeSet.Get(setGuid).Contains(AttributeType.Get(attrGuid));
        }

        internal static bool IsObjectTypeMatch(Guid objectTypeFromAce, Guid objectTypeNeeded)
        {
            var isMatch = false;

            // An ACE with no object type applies to every object type.
            if (objectTypeFromAce == Guid.Empty)
            {
                isMatch = true;
            }
            else if (objectTypeFromAce == objectTypeNeeded)
            {
                isMatch = true;
            }
            else if (IsGuidAPropertySet(objectTypeFromAce) &&
                     IsGuidContainedInPropertySet(objectTypeFromAce, objectTypeNeeded))
            {
                isMatch = true;
            }

            return isMatch;
        }

        /// <summary>
        ///     helper method to load collection of Ace from entry
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private static Ace[] LoadAcesFromDirectoryObject(DirectoryObject entry)
        {
            var result = new List<Ace>();

            // Only rules that are Ace instances are kept; other rule types are ignored.
            foreach (IAccessRule r in entry.ObjectSecurity.GetAccessRules())
            {
                var ace = r as Ace;
                if (ace != null)
                    result.Add(ace);
            }

            return result.ToArray();
        }

        /// <summary>
        ///     make queries ACE list in canonical order
        /// </summary>
        /// <param name="acesToSort"></param>
        /// <returns></returns>
        protected static Ace[] MakeCanonical(Ace[] acesToSort)
        {
            // Sorts a copy so the caller's array keeps its order.
            var sortedAces = new Ace[acesToSort.Length];
            acesToSort.CopyTo(sortedAces, 0);

            // Canonical order: explicit deny, explicit allow, inherited deny, inherited allow.
            // Array.Sort is not stable, so order within a group is not kept.
            Array.Sort(sortedAces, (ace1, ace2) =>
            {
                var result = 0;

                if (ace2.IsInherited && ace2.AccessControlType == AccessControlType.Allow)
                    // compare to inherited allow ACE
                {
                    result = !ace1.IsInherited || ace1.AccessControlType != AccessControlType.Allow ? -1 : 0;
                }
                else if (ace2.IsInherited && ace2.AccessControlType == AccessControlType.Deny)
                {
                    // compare to inherited deny ACE
                    result = !ace1.IsInherited || ace1.AccessControlType != AccessControlType.Allow
                        ? !ace1.IsInherited || ace1.AccessControlType != AccessControlType.Deny ? -1 : 0
                        : 1;
                }
                else if (ace2.IsInherited || ace2.AccessControlType != AccessControlType.Allow)
                {
                    // compare to explicit deny ACE
                    if (ace2.IsInherited || ace2.AccessControlType != AccessControlType.Deny)
                        throw new NotImplementedException("Fail to sort ace into canonical order.");
                    result = !ace1.IsInherited && ace1.AccessControlType == AccessControlType.Deny ? 0 : 1;
                }
                else
                {
                    // Against an explicit allow, inherited ACEs sort later, explicit deny sorts
                    // first and explicit allow ties.
                    result = ace1.IsInherited ? 1 : ace1.IsInherited || ace1.AccessControlType != AccessControlType.Allow ? -1 : 0;
                }

                return result;
            });

            return sortedAces;
        }

        /// <summary>
        ///     Provides the entry for performing queries on access at that entry.  Not equipped to handle
        ///     queries on attribute sets
        /// </summary>
        /// <param name="entry">The entry upon which <see cref="AccessQuery" /> will be performed</param>
        /// <returns>the complete access query</returns>
        internal virtual AccessQuery OnObject(DirectoryObject entry)
        {
            // Only objects with a SID get a self SID, used to match ACEs granted to Self.
            if (entry.Properties.ContainsKey(AttributeType.ObjectSid))
            {
                if (entry.Properties[AttributeType.ObjectSid] != null)
                    m_selfSid = (SecurityIdentifier)entry.Properties[AttributeType.ObjectSid];
            }

            m_ownerSid = entry.ObjectSecurity.GetOwner();

            m_objectClassType = entry.ClassType.SchemaGuid;

            // Replaces any ACEs set earlier on this query.
            SetAce(LoadAcesFromDirectoryObject(entry));

            return this;
        }

        /// <summary>
        ///     This methods generates an AccessQuery object which can represent multiple
        ///     queries compounded by a logical "OR" action. In other words, each individual
        ///     query within the results of this method require only one individual result of
        ///     each query to be true in order for the final results to be true
        /// </summary>
        /// <param name="queries">one or more queries to be performed compounded by an logical "OR"</param>
        /// <returns>
        ///     an AccessQuery object containing an OR relationship between all queries contained within the
        ///     parameters or to this method
        /// </returns>
        public static AccessQuery Or(params AccessQuery[] queries)
        {
            if (Array.Exists(queries, aq => aq == null))
                throw new ArgumentException("AccessQuery cannot be null.");

            var relation = new CompoundQuery();

            relation.m_subQueries.AddRange(queries);

            relation.m_relationDlg = relation.OrDelegate;

            return relation;
        }

        /// <summary>
        ///     use to specify general attribute access
        /// </summary>
        /// <param name="rights"></param>
        /// <returns>current self</returns>
        public virtual AccessQuery SetAccessRight(params AccessRight[] rights)
        {
            if (Array.Exists(rights, ar => ar == null))
                throw new ArgumentException("AccessRight cannot be null.");

            // Several rights are merged into one; an empty array throws on rights[0].
            var right = rights.Length > 1 ? AccessRight.And(rights) : rights[0];
            m_right = right;

            var generalPart = new List<AccessQuery>();
            // Each right on a property set also gets a query on the set's expanded attributes,
            // joined by OR, so a grant on either the set or its attributes can satisfy it.
            for (var i = 0; i < right.Rights.Length; ++i)
                if (IsGuidAPropertySet(right.ObjectTypes[i]))
                {
                    var eachRight = right.Rights[i];
                    var objectType = right.ObjectTypes[i];
                    var inheritedObjectType = right.InheritedObjectTypes[i];
                    var scope = right.Scopes[i];

                    var eachRightExpanded =
                        AccessRight.ExpandPropertySet(eachRight, objectType, inheritedObjectType, scope);

                    // Expanded queries get their owner, self SID and class type when the compound
                    // query is placed on an object.
                    generalPart.Add(new AccessQuery
                    {
                        m_right = eachRightExpanded
                    });
                }

            if (generalPart.Count <= 0)
                return this;

            var queryParts = new List<AccessQuery> { this };

            queryParts.AddRange(generalPart.ToArray());

            // The result is a new compound object, not this query; callers must use the returned
            // value.
            var ret = Or(queryParts.ToArray());

            // Set here because the parts were created without principals; a null m_sids throws
            // when it is passed on.
            ret.ForPrincipals(m_sids);

            ret.SetAce(m_aces);

            return ret;
        }

        internal void SetAce(Ace[] aces)
        {
            m_aces = aces;
        }

        #endregion

        #region properties

        protected Ace[] Aces => m_aces;

        /// <summary>
        /// Mapping of generic rights to directory-specific rights passed to MapGenericMask.
        /// </summary>
        private static NativeMethods.GENERIC_MAPPING GenericRights => new NativeMethods.GENERIC_MAPPING
        {
            GenericRead = 131220u,
            GenericWrite = 131112u,
            GenericExecute = 131076u,
            GenericAll = 983551u
        };

        public virtual AccessRight Right => m_right;

        public SecurityIdentifier[] Sids => m_sids;

        #endregion

        #region fields

        private SecurityIdentifier[] m_sids;
        private Ace[] m_aces;
        private AccessRight m_right;
        private SecurityIdentifier m_selfSid;
        private SecurityIdentifier m_ownerSid;
        private Guid m_objectClassType;

        #endregion

        #region classes

        internal delegate bool Relation();

        /// <summary>
        ///     perform compound query with condition evaluation
        /// </summary>
        private class CompoundQuery : AccessQuery
        {
            #region constructors

            internal CompoundQuery()
            {
                m_subQueries = new List<AccessQuery>();
            }

            #endregion

            #region methods

            internal bool AndDelegate()
            {
                foreach (var aq in m_subQueries)
                    if (!aq.IsAllowed())
                        return false;
                return true;
            }

            /// <summary>
            /// Principals are passed to every sub-query so each evaluates against the same token
            /// groups.
            /// </summary>
            internal override AccessQuery
                ForPrincipals(SecurityIdentifier[] sids)
            {
                base.ForPrincipals(sids);

                foreach (var query in m_subQueries)
                    query.ForPrincipals(sids);

                return this;
            }

            public override bool IsAllowed()
            {
                return m_relationDlg();
            }

            /// <summary>
            /// Sub-queries get this object's ACEs, owner, self SID and class type.
            /// </summary>
            internal override AccessQuery OnObject(DirectoryObject entry)
            {
                base.OnObject(entry);

                foreach (var query in m_subQueries)
                    query.OnObject(entry);

                return this;
            }

            internal bool OrDelegate()
            {
                foreach (var aq in m_subQueries)
                    if (aq.IsAllowed())
                        return true;
                return false;
            }

            public override AccessQuery SetAccessRight(params AccessRight[] rights)
            {
                throw new NotSupportedException(
                    "CompounedQuery should be used for AccessQuery containment only.");
            }

            #endregion

            #region properties

            /// <summary>
            /// A compound query holds no single right, so reading it is refused.
            /// </summary>
            public override AccessRight Right => throw new NotSupportedException("CompoundQuery is used as AccessQuery container, it should not manipulate AccessRight");

            internal AccessQuery[] SubQueries => m_subQueries.ToArray();

            #endregion

            #region fields

            internal List<AccessQuery> m_subQueries;
            internal Relation m_relationDlg;

            #endregion
        }

        /// <summary>
        ///     P/Invoke
        /// </summary>
        private static class NativeMethods
        {
            #region methods

            [DllImport("advapi32", EntryPoint = "MapGenericMask",
                CallingConvention = CallingConvention.StdCall)]
            internal static extern void MapGenericMask(
                ref uint AccessMask,
                ref GENERIC_MAPPING GenericMapping);

            #endregion

            #region classes

            internal struct GENERIC_MAPPING
            {
                #region fields

                internal uint GenericRead;
                internal uint GenericWrite;
                internal uint GenericExecute;
                internal uint GenericAll;

                #endregion
            }

            #endregion
        }

        #endregion
    }
}
