#region Using directives

using System;
using System.Security.Principal;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

using Microsoft.Win32.SafeHandles;
using TaldaNo.Connector.Core.DirectoryServices.ActiveDirectory;
using TaldaNo.Connector.Core.DirectoryServices;

#endregion Using directives

namespace TaldaNo.Connector.Core.DirectoryServices
{
    /// <summary>
    /// Client context class for managing LDAP and AzMan client impersonation clients.
    /// </summary>
    internal class ClientContext
    {
        #region Native

        /// <summary>
        /// P/Invoke declarations for the Windows Authorization API and SID helpers.
        /// </summary>
        private class Native
        {
            #region Constants

            /// <summary>
            /// The function succeeded.
            /// </summary>
            public const uint ERROR_SUCCESS = 0;

            /// <summary>
            /// Auditing is to be disabled in AuthzAccessCheck for all calls referencing a
            /// client context created from the resource manager. This flag will override
            /// any audit flags passed into AuthzAccessCheck.
            /// </summary>
            public const uint AUTHZ_RM_FLAG_NO_AUDIT = 0x01;

            /// <summary>
            /// Operation successful.
            /// </summary>
            public const int S_OK = 0;

            /// <summary>
            /// Operation Successful but value was 'false'.
            /// </summary>
            public const int S_FALSE = 1;

            #endregion Constants

            #region Structures

            /// <summary>
            /// The AUTHZ_CLIENT_CONTEXT_HANDLE structure is an opaque structure that represents
            /// a user's authenticated context.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct AUTHZ_CLIENT_CONTEXT_HANDLE
            {
                public int unused;
            }

            /// <summary>
            /// The AUTHZ_CONTEXT_INFORMATION_CLASS enumeration type defines the type of
            /// client context information to be retrieved from a client context structure.
            /// </summary>
            public enum AUTHZ_CONTEXT_INFORMATION_CLASS : int
            {
                /// <summary>
                /// Retrieve the SID of the client.
                /// </summary>
                AuthzContextInfoUserSid = 1,

                /// <summary>
                /// Retrieve the token groups for the client.
                /// </summary>
                AuthzContextInfoGroupsSids,

                /// <summary>
                /// Retrieve information about the restricted SIDs of the client.
                /// </summary>
                AuthzContextInfoRestrictedSids,

                /// <summary>
                /// Retrieve information about privileges of the client.
                /// </summary>
                AuthzContextInfoPrivileges,

                /// <summary>
                /// Retrieve the expiration time of the client's logon.
                /// </summary>
                AuthzContextInfoExpirationTime,

                /// <summary>
                /// Retrieve a flag to indicate if the client is local.
                /// </summary>
                AuthzContextInfoServerContext,

                /// <summary>
                /// Retrieve the LUID of the client.
                /// </summary>
                AuthzContextInfoIdentifier,

                /// <summary>
                /// Retrieve the source of the client.
                /// </summary>
                AuthzContextInfoSource,

                /// <summary>
                /// Retrieve all information about client.
                /// </summary>
                AuthzContextInfoAll,

                /// <summary>
                /// Retrieve the authentication identifiers for the client.
                /// </summary>
                AuthzContextInfoAuthenticationId,
            }

            /// <summary>
            /// The AUTHZ_RESOURCE_MANAGER_HANDLE structure is an opaque handle that represents
            /// a resource manager. The object manager requests an AUTHZ_RESOURCE_MANAGER_HANDLE
            /// from the resource manager when the resource manager is initialized with a call
            /// to the AuthzInitializeResourceManager function. The resource manager uses the
            /// AUTHZ_RESOURCE_MANAGER_HANDLE structure to keep track of internal operations.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct AUTHZ_RESOURCE_MANAGER_HANDLE
            {
                public int unused;
            }

            /// <summary>
            /// The LUID data type is a 64-bit value guaranteed to be unique only on the system
            /// on which it was generated. The uniqueness of a locally unique identifier (LUID)
            /// is guaranteed only until the system is restarted
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct LUID
            {
                public uint LowPart;
                public int HighPart;
            }

            /// <summary>
            /// The LUID_AND_ATTRIBUTES structure represents a locally unique identifier (LUID)
            /// and its attributes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct LUID_AND_ATTRIBUTES
            {
                public LUID Luid;
                public UInt32 Attributes;
            }

            /// <summary>
            /// The PRIVILEGE_SET structure is used with the PrivilegeCheck function to determine
            /// whether a specified set of privileges are enabled in an access token.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct PRIVILEGE_SET
            {
                public UInt32 PrivilegeCount;
                public UInt32 Control;
                /// <summary>
                /// Declared with a one-element array; the native structure carries PrivilegeCount
                /// entries, so anything past the first must be read by pointer arithmetic, not
                /// through this field.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
                public LUID_AND_ATTRIBUTES[] Privilege;
            }

            /// <summary>
            /// The SID_AND_ATTRIBUTES structure represents a security identifier (SID) and
            /// its attributes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct SID_AND_ATTRIBUTES
            {
                public IntPtr Sid;
                public uint Attributes;
            }

            /// <summary>
            /// The TOKEN_GROUPS structure contains information about the group security identifiers
            /// (SIDs) in an access token.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct TOKEN_GROUPS
            {
                public uint GroupCount;
                /// <summary>
                /// Only the first entry is marshalled through this field; the remaining GroupCount
                /// - 1 entries follow it in native memory.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
                public SID_AND_ATTRIBUTES[] Groups;
            }

            /// <summary>
            /// The TOKEN_PRIVILEGES structure contains information about a set of privileges
            /// for an access token.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct TOKEN_PRIVIEGES
            {
                public UInt32 PrivilegeCount;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
                public LUID_AND_ATTRIBUTES[] Privileges;
            }

            #endregion Structures

            #region Functions

            /// <summary>
            /// The AuthzFreeContext function frees a client context allocated by the AuthzInitializeContextFromToken,
            /// AuthzInitializeContextFromSid, AuthzInitializeContextFromAuthzContext, or AuthzInitializeCompoundContext
            /// function.
            /// </summary>
            /// <param name="authzCliCtx">[in] Handle to the client context to free.</param>
            /// <returns>If the function succeeds, the function returns TRUE</returns>
            [DllImport("Authz.dll", SetLastError = true)]
            public static extern bool AuthzFreeContext(AUTHZ_CLIENT_CONTEXT_HANDLE authzCliCtx);

            /// <summary>
            /// The AuthzFreeResourceManager function destroys the specified resource manager
            /// that is allocated with the AuthzInitializeResourceManager function.
            /// </summary>
            /// <param name="AuthzResourceManager">[in] The resource manager to be freed.</param>
            /// <returns>If the function succeeds, the function returns TRUE</returns>
            [DllImport("Authz.dll", SetLastError = true)]
            public static extern bool AuthzFreeResourceManager(AUTHZ_RESOURCE_MANAGER_HANDLE authzResourceManager);

            /// <summary>
            /// The AuthzGetInformationFromContext function retrieves information about an
            /// authorization context.
            /// </summary>
            /// <param name="hAuthzClientContext">[in] Handle to the authorization context for which the client wants to retrieve information.</param>
            /// <param name="InfoClass">[in] A value from the AUTHZ_CONTEXT_INFORMATION_CLASS enumeration type that indicates the type of information the client is requesting.</param>
            /// <param name="BufferSize">[in] The size, in bytes of the buffer pointed to by the Buffer parameter.</param>
            /// <param name="pSizeRequired">[out] A pointer to a variable that AuthzGetInformationFromContext uses to return the required buffer size, in bytes.</param>
            /// <param name="Buffer">[out] The address of a buffer that, on output, receives the requested structure. This parameter can be NULL if BufferSize is 0.</param>
            /// <returns>If the function succeeds, the function returns TRUE</returns>
            [DllImport("Authz.dll", SetLastError = true)]
            public static extern bool AuthzGetInformationFromContext(AUTHZ_CLIENT_CONTEXT_HANDLE hAuthzClientContext, AUTHZ_CONTEXT_INFORMATION_CLASS InfoClass, uint BufferSize, ref uint pSizeRequired, IntPtr Buffer);

            /// <summary>
            /// The AuthzInitializeContextFromSid function duplicates the specified client identity
            /// structure using the specified client identifier.
            /// </summary>
            /// <param name="Flags">[in] Contains the flags that control the client context creation.</param>
            /// <param name="UserSid">[in] The SID used to create the client context. The SID must be in self-relative form and must not be null.</param>
            /// <param name="AuthzResourceManager">[in] Handle to the resource manager calling AuthzInitializeContextFromSid.</param>
            /// <param name="pExpirationTime">[in] Not implemented. Must be NULL.</param>
            /// <param name="Identifier">[in] A pointer to an LUID that uniquely identifies the client. If this value is all zeros, the client context handle cannot be used as a pointer to cached information.</param>
            /// <param name="DynamicGroupArgs">[in] Not implemented. Must be NULL.</param>
            /// <param name="pAuthzClientContext">[out] A pointer to the client context to create.</param>
            /// <returns>If the function succeeds, the function returns TRUE.</returns>
            [DllImport("Authz.dll", SetLastError = true)]
            public static extern bool AuthzInitializeContextFromSid(uint Flags, IntPtr UserSid, AUTHZ_RESOURCE_MANAGER_HANDLE AuthzResourceManager, IntPtr pExpirationTime, LUID Identifier, IntPtr DynamicGroupArgs, ref AUTHZ_CLIENT_CONTEXT_HANDLE pAuthzClientContext);

            /// <summary>
            /// The AuthzInitializeResourceManager function initializes the specified resource
            /// manager.
            /// </summary>
            /// <param name="flags">[in] Set of bit flags that control the function's behavior. Valid values are defined in Authz.h, using the AUTHZ_RM_FLAG_XXX prefix.</param>
            /// <param name="pfnAccessCheck">[in] Pointer to a callback function to use for performing AccessCheck while using the resource manager caller's security context. This parameter can be NULL if the AUTHZ_RM_FLAG_NO_AUTHZ_CONTEXT flag is set in dwFlags.</param>
            /// <param name="pfnComputeDynamicGroups">[in] Callback function to use for computing dynamic groups. This parameter can be NULL if dynamic groups are not used.</param>
            /// <param name="pfnFreeDynamicGroups">[in] Callback function to use for freeing dynamic groups returned from pfnComputeDynamicGroups. Must be NULL if pfnComputeDynamicGroups is NULL.</param>
            /// <param name="ResourceManagerName">[in] Optional name for this resource manager. The string will be copied and cached. This parameter is not used and should be NULL.</param>
            /// <param name="pAuthzResourceManager">[out] Pointer of an AUTHZ_RESOURCE_MANAGER_HANDLE structure.</param>
            /// <returns>If the function succeeds, the function returns TRUE.</returns>
            [DllImport("Authz.dll", SetLastError = true)]
            public static extern bool AuthzInitializeResourceManager(uint flags, IntPtr pfnAccessCheck, IntPtr pfnComputeDynamicGroups, IntPtr pfnFreeDynamicGroups, IntPtr ResourceManagerName, ref AUTHZ_RESOURCE_MANAGER_HANDLE pAuthzResourceManager);

            /// <summary>
            /// The ConvertSidToStringSid function converts a security identifier (SID) to
            /// a string format suitable for display, storage, or transmission.
            /// </summary>
            /// <param name="Sid">[in]  SID structure to be converted.</param>
            /// <param name="StringSid">[out] String converted from the SID structure.</param>
            /// <returns>If the function succeeds, the return value is nonzero. If the function fails, the return value is zero.</returns>
            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool ConvertSidToStringSid(IntPtr Sid, ref StringBuilder StringSid);

            /// <summary>
            /// The ConvertStringSidToSid function converts a string-format security identifier
            /// (SID) into a valid, functional SID.
            /// </summary>
            /// <param name="StringSid">[in] String containing the string-format SID to convert.</param>
            /// <param name="Sid">[out] On successful return, a pointer to a PSID variable.</param>
            /// <returns></returns>
            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool ConvertStringSidToSid(string StringSid, out IntPtr Sid);

            /// <summary>
            /// This function frees as SID after it has been created with a call to AllocateAndInitializeSid.
            /// </summary>
            /// <param name="pSid">[in] A pointer to the structure identifying the SID to be freed. The AllocateAndInitializeSid function allocates this structure.</param>
            /// <returns>If the function succeeds, the function return value is NULL. If the function fails, it returns the pSid parameter.</returns>
            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern IntPtr FreeSid(IntPtr pSid);

            /// <summary>
            /// The GetLengthSid function returns the length, in bytes, of a valid security
            /// identifier (SID).
            /// </summary>
            /// <param name="pSid">[in] Pointer to the SID whose length is to be returned. This parameter cannot be NULL.</param>
            /// <returns>The return value is the length, in bytes, of the SID.</returns>
            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern uint GetLengthSid(IntPtr pSid);

            /// <summary>
            /// The LocalFree function frees the specified local memory object and invalidates
            /// its handle.
            /// </summary>
            /// <param name="hMem">[in]  Handle to the local memory object. If the function succeeds, /// allocated memory is deallocated.</param>
            /// <returns>If the function succeeds, the return value is NULL.</returns>
            [DllImport("Kernel32.dll", SetLastError = true)]
            public static extern IntPtr LocalFree(IntPtr hMem);

            /// <summary>
            /// The LookupPrivilegeName function retrieves the privilege name referred to
            /// by the LUID passed in.
            /// </summary>
            /// <param name="lpSystemName">[in]  Pointer to a null-terminated string specifying the name of the system on which the privilege name is looked up.</param>
            /// <param name="lpLuid">[in] Pointer to the LUID by which the privilege is known on the target system.</param>
            /// <param name="lpName">[out] Pointer to a buffer to receive a null-terminated string representing the privilege name.</param>
            /// <param name="cchName">[in, out] Specifies the maximum size, in TCHARs, of the buffer pointed to by lpName. The function stops copying to the buffer when it has copied the last full privilege name that fits into cchName TCHARs, including the terminating NULL. If lpName=NULL, this number returns the size in TCHARs required for the buffer.</param>
            /// <returns>If the function succeeds, the return value is nonzero. If the function fails, the return value is zero.</returns>
            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool LookupPrivilegeName(string lpSystemName, IntPtr lpLuid, string lpName, ref uint cchName);

            #endregion Functions

        }

        #endregion Native

        #region enum BindType

        /// <summary>
        /// Chosen by the Impersonate overload used: SID and user name overloads choose AzMan, the
        /// directory-entry overload chooses Ldap.
        /// </summary>
        private enum BindType
        {
            AzMan = 0,
            Ldap = 1,
        }

        #endregion enum BindType

        #region Fields

        /// <summary>
        /// Guards m_binded and the three lists, which LdapBind clears and refills while the
        /// property getters copy them.
        /// </summary>
        object m_bindingLock = new object();

        /// <summary>
        /// The trustee's own SID is placed first in m_tokenGroupSids on each LDAP bind.
        /// </summary>
        SecurityIdentifier m_trusteeSid;

        /// <summary>
        /// Set only by the directory-entry overload of Impersonate; LdapBind uses it to open the
        /// forest.
        /// </summary>
        string m_serverHostName;

        BindType m_bindType;

        /// <summary>
        /// Set to true only after the token groups have been read successfully, so a failed LDAP
        /// bind leaves it false and the next access tries again.
        /// </summary>
        bool m_binded;

        List<SecurityIdentifier> m_tokenGroupSids;

        List<SecurityIdentifier> m_restrictedSids;

        List<string> m_privileges;

        #endregion

        #region Properties

        /// <summary>
        /// Read under the lock so that it sees the value written inside LdapBind's locked section.
        /// </summary>
        internal bool Binded
        {
            get
            {
                bool binded = false;
                lock (m_bindingLock)
                {
                    binded = m_binded;
                }
                return binded;
            }
        }

        public string[] Privileges
        {
            get
            {
                // Binds on first access; with the LDAP bind type this can open a directory
                // connection and throw.
                Bind();

                string[] reply = null;

                lock (m_bindingLock)
                {
                    // Returns a copy so callers cannot change the cached list.
                    reply = m_privileges.ToArray();
                }

                return reply;
            }
        }

        public SecurityIdentifier[] RestrictedGroupSids
        {
            get
            {
                Bind();

                SecurityIdentifier[] reply = null;

                lock (m_bindingLock)
                {
                    // Each SID is re-created from its string form, so the caller gets new objects
                    // rather than the cached ones.
                    reply = new SecurityIdentifier[m_restrictedSids.Count];
                    for (int i = 0; i < m_restrictedSids.Count; i++)
                    {
                        reply[i] = new SecurityIdentifier(m_restrictedSids[i].ToString());
                    }
                }
                return reply;
            }
        }

        /// <summary>
        /// Gets the token groups as a System.Security.Principal.SecurityIdentifier list.
        /// </summary>
        public SecurityIdentifier[] TokenGroupsSids
        {
            get
            {
                // Binds on first access. After an LDAP bind the result holds the trustee SID at
                // index 0, followed by the entry's tokenGroups values.
                Bind();

                SecurityIdentifier[] result = null;

                lock (m_bindingLock)
                {
                    result = new SecurityIdentifier[m_tokenGroupSids.Count];
                    for (int i = 0; i < m_tokenGroupSids.Count; i++)
                    {
                        result[i] = new System.Security.Principal.SecurityIdentifier(m_tokenGroupSids[i].ToString());
                    }
                }
                return result;
            }
        }

        #endregion Properties

        #region Construction

        /// <summary>
        /// Initializes a new instance of the ClientContext class.
        /// </summary>
        internal ClientContext()
        {
            m_tokenGroupSids = new List<SecurityIdentifier>();
            m_restrictedSids = new List<SecurityIdentifier>();
            m_privileges = new List<string>();

            m_binded = false;
        }

        #endregion Construction

        #region Methods

        #region private bind methods

        /// <summary>
        /// AzMan bind method.
        /// </summary>
        private void AzManBind()
        {

        }

        #endregion private bind methods

        #region public bind methods

        /// <summary>
        /// Bind to the client context.
        /// </summary>
        internal void Bind()
        {
            // Called by every data property before reading. An unrecognized bind type throws
            // ClientContextBindingException.
            switch (m_bindType)
            {
                case BindType.AzMan:
                    AzManBind();
                    break;
                case BindType.Ldap:
                    LdapBind();
                    break;
                default:
                    object[] args = new object[] { m_bindType };
                    throw new ClientContextBindingException(SafeFormat.Format("Unrecognized Impersonation: {0}", args));
            }
        }

        /// <summary>
        /// Resolves a name to a SID through the Windows account lookup. A name that cannot be
        /// mapped is rethrown as ClientContextBindingException with the original exception kept as
        /// the inner one.
        /// </summary>
        private static SecurityIdentifier GetSid(string upn)
        {
            SecurityIdentifier sid = null;
            try
            {
                // NTAccount.Translate can also throw exceptions other than
                // IdentityNotMappedException, such as SystemException on lookup failures; those
                // are not wrapped here.
                sid = (SecurityIdentifier)(new NTAccount(upn).Translate(typeof(SecurityIdentifier)));
            }
            catch (IdentityNotMappedException ex)
            {
                throw new ClientContextBindingException(string.Format("Failed to resolve SID of user {0}", upn), ex);
            }

            return sid;
        }

        internal static ClientContext Impersonate(string upn)
        {
            return Impersonate(GetSid(upn));
        }

        /// <summary>
        /// Impersonate someone.
        /// </summary>
        /// <param name="sid">SID.</param>
        /// <returns>Client context.</returns>
        internal static ClientContext Impersonate(SecurityIdentifier sid)
        {
            ClientContext reply = new ClientContext();

            reply.m_trusteeSid = sid;
            reply.m_bindType = BindType.AzMan;

            return reply;
        }

        /// <summary>
        /// Impersonate someone.
        /// </summary>
        /// <param name="principalEntry">Principal entry.</param>
        /// <returns>Client context.</returns>
        internal static ClientContext Impersonate(DirectoryObject principalEntry)
        {
            ClientContext reply = new ClientContext();

            reply.m_trusteeSid = (SecurityIdentifier)principalEntry.Properties[AttributeType.ObjectSid];
            // Remembers the server that served the entry so that LdapBind later reads tokenGroups
            // from the same host.
            reply.m_serverHostName = principalEntry.DirectoryService.ServerHostName;
            reply.m_bindType = BindType.Ldap;

            return reply;
        }

        /// <summary>
        /// LDAP bind method.
        /// </summary>
        private void LdapBind()
        {
            // This quick check and the lock are separate steps, so two threads can both pass the
            // check. The second then repeats the bind inside the lock, which is harmless because
            // the lists are cleared first.
            if (Binded)
            {
                return;
            }

            lock (m_bindingLock)
            {
                // Clear old data.
                m_tokenGroupSids.Clear();
                m_restrictedSids.Clear();
                m_privileges.Clear();

                m_tokenGroupSids.Add(m_trusteeSid);

                // Both the forest and the entry are disposed before the lock is released, so no
                // directory connection outlives the bind.
                using (ADForest forest = ADForest.CreateInstance(m_serverHostName))
                {
                    using (DirectoryObject entry = forest.GetDirectoryObject(m_trusteeSid))
                    {
                        // tokenGroups lists the transitive security group memberships of the
                        // entry. The cast requires the property to come back as an array; a null
                        // value would make AddRange throw.
                        SecurityIdentifier[] sids = (SecurityIdentifier[])entry.Properties[AttributeType.TokenGroups];
                        m_tokenGroupSids.AddRange(sids);
                        m_binded = true;
                    }
                }
            }
        }

        #endregion public bind methods

        #endregion Methods
    }
}
