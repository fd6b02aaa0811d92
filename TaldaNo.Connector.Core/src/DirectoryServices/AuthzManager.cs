using System;
using System.Collections.Generic;
using System.Security.Principal;
using TaldaNo.Connector.Core.DirectoryServices;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    internal static class AuthzManager
    {
        /// <summary>
        /// Constructs the primary Group SID
        /// </summary>
        /// <param name="userSid">Current user SID</param>
        /// <param name="primaryGroupId">Primary group ID</param>
        /// <returns>Group SID by a combination of user SID and primary group SID</returns>
        private static byte[] ConstructPrimaryGroupSid(byte[] userSid, int primaryGroupId)
        {
            // The result has the same length as the user SID, and only the last four bytes are
            // replaced. So userSid must hold at least four bytes.
            byte[] groupSid = new byte[userSid.Length];
            userSid.CopyTo(groupSid, 0);
            // BitConverter uses the platform byte order, which is little-endian on the .NET
            // Framework targets. For example, 1000 becomes E8 03 00 00, and those bytes overwrite
            // the trailing relative identifier.
            byte[] primaryGroupIdArray = BitConverter.GetBytes(primaryGroupId);
            for (int i = 0; i < primaryGroupIdArray.Length; i++)
            {
                // Index userSid.Length - (4 - i) walks the last four positions in order, so byte i
                // of the group ID lands at position Length-4+i.
                groupSid.SetValue(primaryGroupIdArray[i], userSid.Length - (primaryGroupIdArray.Length - i));
            }
            return groupSid;
        }

        /// <summary>
        /// Gets the primary SID by object SID and primary group attributes
        /// </summary>
        /// <param name="userEntry">Directory Entry</param>
        /// <returns>Primary Sid</returns>
        private static byte[] GetPrimaryGroupSid(DirectoryObject userEntry)
        {
            // Stays null when the user has no objectSid, and callers treat null as "no primary
            // group".
            byte[] groupSid = null;

            // Get user's SID.
            byte[] userSid = (byte[])userEntry.Properties[AttributeType.ObjectSid];
            //this is a byte array with relative identifier embeeded in the middle of it, we need to clip off the last four bytes and replace it with little endian of "primaryGroupID"
            // Get user's primary Group ID.
            int primaryGroupId = (int)userEntry.Properties[AttributeType.PrimaryGroupId];

            // The primary group ID is read before this check, so it must be present even when the
            // SID is missing.
            if (userSid != null)
            {
                groupSid = ConstructPrimaryGroupSid(userSid, primaryGroupId);
            }

            return groupSid;
        }

        /// <summary>
        /// Get the security identifiers of all the nested groups that the principal belongs to.
        /// If principal and resource are in the same domain, security identifiers of builtin groups also returned.
        /// If principal and resource are in different domains, security identifiers of builtin groups are not returned.
        /// </summary>
        /// <param name="principal">Principal</param>
        /// <param name="resource">Resource</param>
        /// <returns>All the security identifiers of the principal</returns>
        public static SecurityIdentifier[] GetTokenGroups(DirectoryObject principal, DirectoryObject resource)
        {
            // Domain names are compared case-insensitively. Builtin SIDs are local to a domain, so
            // they only mean something when principal and resource share one.
            bool isSameDomain
                = string.Compare(
                    principal.CanonicalName.Domain,
                    resource.CanonicalName.Domain,
                    true) == 0;

            List<SecurityIdentifier> tokenGroupSidList
                = new List<SecurityIdentifier>();
            // The principal's own SID is always the first entry, before any group SID.
            tokenGroupSidList.Add((SecurityIdentifier)principal.Properties[AttributeType.ObjectSid]);

            try
            {
                // The computed tokenGroups attribute gives the full nested membership in one read.
                // When the directory refuses it with an operations error, the catch block rebuilds
                // the list by walking memberOf.
                SecurityIdentifier[] tokens = (SecurityIdentifier[])principal.Properties[AttributeType.TokenGroups];

                foreach (SecurityIdentifier sid in tokens)
                {
                    // Builtin SIDs are dropped only across domains. Every other group SID is kept.
                    if (isSameDomain || (!IsBuiltinSid(sid)))
                    {
                        tokenGroupSidList.Add(sid);
                    }
                }
            }
            catch (OperationsErrorException)
            {
                // Breadth-first walk over group DNs. dnList records every DN ever queued, so
                // cyclic or repeated memberships are visited once and the loop always ends.
                Queue<string> dnQueue = new Queue<string>();
                List<string> dnList = new List<string>();

                // The primary group does not appear in memberOf, so it is seeded from the SID
                // rebuilt out of primaryGroupID.
                byte[] userPrimaryGroupSid = GetPrimaryGroupSid(principal);

                if (userPrimaryGroupSid != null)
                {
                    using (DirectoryObject userPrimaryGroup
                        = principal.DirectoryService.GetDirectoryObject(new SecurityIdentifier(userPrimaryGroupSid, 0)))
                    {
                        if (userPrimaryGroup != null)
                        {
                            string dn = userPrimaryGroup.DN.ToString();
                            dnQueue.Enqueue(dn);
                            dnList.Add(dn);
                        }
                    }
                }

                // Entries already queued through the primary group are skipped here.
                if (principal.Properties.ContainsKey(AttributeType.MemberOf))
                {
                    foreach (DistinguishedName dn in (DistinguishedName[])principal.Properties[AttributeType.MemberOf])
                    {
                        string dnStr = dn.ToString();
                        if (!dnList.Contains(dnStr))
                        {
                            dnQueue.Enqueue(dnStr);
                            dnList.Add(dnStr);
                        }
                    }
                }

                // The walk ends when no new, unseen DN is found.
                while (dnQueue.Count > 0)
                {
                    string dn = dnQueue.Dequeue();

                    try
                    {
                        using (DirectoryObject group = principal.DirectoryService.GetDirectoryObject(DistinguishedName.Get(dn)))
                        {
                            // Only security groups contribute a SID and are expanded further. A
                            // distribution group stops the walk along that branch.
                            if (AuthzManager.IsSecurityGroup(group))
                            {
                                SecurityIdentifier sid = (SecurityIdentifier)group.Properties[AttributeType.ObjectSid];
                                if (sid != null)
                                {
                                    tokenGroupSidList.Add(sid);
                                }

                                if (group.Properties.ContainsKey(AttributeType.MemberOf))
                                {
                                    foreach (DistinguishedName groupDn in (DistinguishedName[])group.Properties[AttributeType.MemberOf])
                                    {
                                        string groupdnStr = groupDn.ToString();
                                        // Without this check, a group reachable along two paths
                                        // would be fetched and its SID added twice.
                                        if (!dnList.Contains(groupdnStr))
                                        {
                                            dnQueue.Enqueue(groupdnStr);
                                            dnList.Add(groupdnStr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (TrinidadException)
                    {
                    }
                }
            }
            return tokenGroupSidList.ToArray();
        }

        /// <summary>
        /// Gets <see cref="ClientContext" />
        /// that can be used for impersonation based identity provided.
        /// </summary>
        /// <param name="upn">User principalName (UPN). e.g. someone@example.com </param>
        /// <returns>A new instance of <see cref="ClientContext" /></returns>
        public static ClientContext Impersonate(string upn)
        {
            return ClientContext.Impersonate(upn);
        }

        /// <summary>
        /// Gets <see cref="ClientContext" />
        /// that can be used for impersonation based identity provided.
        /// </summary>
        /// <param name="sid">Security identifier of the user.</param>
        /// <returns>A new instance of <see cref="ClientContext" /></returns>
        public static ClientContext Impersonate(SecurityIdentifier sid)
        {
            return ClientContext.Impersonate(sid);
        }

        /// <summary>
        /// Gets <see cref="ClientContext" />
        /// that can be used for impersonation based identity provided.
        /// </summary>
        /// <param name="principalEntry">Directory object of the user.</param>
        /// <returns>A new instance of <see cref="ClientContext" /></returns>
        public static ClientContext Impersonate(DirectoryObject principalEntry)
        {
            return ClientContext.Impersonate(principalEntry);
        }

        /// <summary>
        /// Gets a value indicating if the <see cref="SecurityIdentifier"> security identifier</see>
        /// given is default buildin trustee.
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        private static bool IsBuiltinSid(SecurityIdentifier sid)
        {
            return (sid.IsWellKnown(WellKnownSidType.BuiltinAccountOperatorsSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinAuthorizationAccessSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinBackupOperatorsSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinDomainSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinGuestsSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinIncomingForestTrustBuildersSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinNetworkConfigurationOperatorsSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinPerformanceLoggingUsersSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinPerformanceMonitoringUsersSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinPowerUsersSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinPreWindows2000CompatibleAccessSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinPrintOperatorsSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinRemoteDesktopUsersSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinReplicatorSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinSystemOperatorsSid)
                    | sid.IsWellKnown(WellKnownSidType.BuiltinUsersSid)
                    | sid.IsWellKnown(WellKnownSidType.WinBuiltinTerminalServerLicenseServersSid)
                    );
        }

        /// <summary>
        /// Gets a value indicating if underlying directory entry carried group directory object is a seuciryt group or not
        /// </summary>
        /// <param name="groupEntry"></param>
        /// <returns></returns>
        private static bool IsSecurityGroup(DirectoryObject groupEntry)
        {
            bool isSecurityGroup = false;

            if (groupEntry.Properties.ContainsKey(AttributeType.GroupType))
            {
                if (((long)groupEntry.Properties[AttributeType.GroupType] & (long)GroupType.ADS_GROUP_TYPE_SECURITY_ENABLED) != 0)
                {
                    isSecurityGroup = true;
                }
            }

            return isSecurityGroup;
        }
    }
}
