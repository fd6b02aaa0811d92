/*
 * Represents Windows security identifiers by their string form and maps well-known group SIDs to
 * localized names. Sid keeps only the string, and its factory methods accept a string, a
 * SecurityIdentifier or a binary SID; a binary SID is turned into text through
 * ConvertSidToStringSid. When a native SID buffer is needed, for prefix comparison or for
 * conversion back to bytes, it is created from the string by ConvertStringSidToSid and released
 * with LocalFree in a finally block. SpecialGroup builds one case-insensitive table, keyed by SID
 * string, in its static constructor, and its static lookups only read that table.
 */
namespace TaldaNo.Connector.Core.DirectoryServices {
    using TaldaNo.Connector.Core.Properties;

    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    
    
    public class Sid {
        
        /// <summary>
        /// The SID in string form and the only state of a Sid. Equality, hashing, ToString and
        /// every native conversion start from it; in the shown code it is assigned only inside
        /// CreateInstance.
        /// </summary>
        private string m_sid;
        
        /// <summary>
        /// Private, so instances come only from CreateInstance, which the public Get overloads
        /// reach.
        /// </summary>
        private Sid() {
        }
        
        internal static Sid CreateInstance(string sid) {
            // Stores the text as given, without parsing. A malformed string is only detected
            // later, when GetSidPtr converts it for IsInAuthority or the byte[] cast.
            return new Sid {
                m_sid = sid
            };
        }
        
        internal static Sid CreateInstance(byte[] sidBytes) {
            Sid result = new Sid();
            IntPtr sidPtr = IntPtr.Zero;
            try {
                // ConvertSidToStringSid needs the SID in unmanaged memory, so the bytes are first
                // copied into a global buffer of exactly their length.
                sidPtr = Marshal.AllocHGlobal(sidBytes.Length);
                Marshal.Copy(sidBytes, 0, sidPtr, sidBytes.Length);
                // The native call writes the string straight into result.m_sid. On a false return,
                // the last Win32 error becomes an HRESULT and is thrown, and the finally block
                // still frees the buffer.
                if ((NativeMethods.ConvertSidToStringSid(sidPtr, ref result.m_sid) == false)) {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
            finally {
                // The check covers the case where AllocHGlobal throws before sidPtr is assigned.
                if ((sidPtr != IntPtr.Zero)) {
                    Marshal.FreeHGlobal(sidPtr);
                }
            }
            return result;
        }
        
        public override bool Equals(object obj) {
            Sid rhs = (obj as Sid);
            if ((rhs == null)) {
                return false;
            }
            // Compares the strings ignoring case under the invariant culture, so "s-1-5-18" equals
            // "S-1-5-18"; any object that is not a Sid, including null, is unequal.
            return m_sid.Equals(rhs.m_sid, StringComparison.InvariantCultureIgnoreCase);
        }
        
        /// <summary>
        /// Releases a buffer from ConvertStringSidToSid, which must be freed with LocalFree. A zero
        /// pointer is skipped, so callers can pass pointers that stayed zero because an earlier
        /// GetSidPtr call threw.
        /// </summary>
        private static void FreeSidPtr(IntPtr sidPtr) {
            if ((sidPtr != IntPtr.Zero)) {
                // LocalFree returns zero on success and the passed handle on failure.
                sidPtr = NativeMethods.LocalFree(sidPtr);
                if ((sidPtr != IntPtr.Zero)) {
                    Exception exFree = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
        }
        
        /// <summary>
        /// Public entry points. Each forwards to a CreateInstance overload, and the
        /// SecurityIdentifier overload passes its Value string.
        /// </summary>
        public static Sid Get(string sid) {
            return CreateInstance(sid);
        }
        
        public static Sid Get(byte[] sidBytes) {
            return CreateInstance(sidBytes);
        }
        
        public static Sid Get(SecurityIdentifier managedSid) {
            return CreateInstance(managedSid.Value);
        }
        
        public override int GetHashCode() {
            // Uses the same comparer as Equals, so Sids that differ only in letter case give the
            // same hash, as dictionaries and hash sets require.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(m_sid);
        }
        
        /// <summary>
        /// Parses a string SID into a native buffer allocated by the system. The caller owns that
        /// buffer and must pass it to FreeSidPtr; a failure throws from the last Win32 error
        /// instead of returning.
        /// </summary>
        private static IntPtr GetSidPtr(string sid) {
            IntPtr ptrSid = IntPtr.Zero;
            if ((NativeMethods.ConvertStringSidToSid(sid, out ptrSid) == false)) {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
            return ptrSid;
        }
        
        /// <summary>
        /// Tells whether this SID sits one subauthority below the given authority SID. A null
        /// argument throws before any native memory is allocated.
        /// </summary>
        public bool IsInAuthority(Sid authoritySid) {
            if ((authoritySid == null)) {
                throw new ArgumentNullException("authoritySid");
            }
            bool result;
            IntPtr sidPtr = IntPtr.Zero;
            IntPtr authSidPtr = IntPtr.Zero;
            try {
                sidPtr = GetSidPtr(m_sid);
                // Appending "-0" adds one subauthority, so the prefix that EqualPrefixSid compares
                // (everything except the last subauthority) is the whole authority SID. Example:
                // authority S-1-5-21-1-2-3 becomes S-1-5-21-1-2-3-0, and this SID
                // S-1-5-21-1-2-3-500 has the same prefix S-1-5-21-1-2-3, so the result is true.
                authSidPtr = GetSidPtr((authoritySid.m_sid + "-0"));
                result = NativeMethods.EqualPrefixSid(sidPtr, authSidPtr);
            }
            finally {
                // Both frees run even when the second conversion throws, and a pointer that is
                // still zero is skipped by FreeSidPtr.
                FreeSidPtr(sidPtr);
                FreeSidPtr(authSidPtr);
            }
            return result;
        }
        
        /// <summary>
        /// Builds the binary SID by round-tripping the string through a native buffer; a malformed
        /// string makes GetSidPtr throw.
        /// </summary>
        public static explicit operator byte[](Sid sid) {
            if ((sid == null)) {
                throw new ArgumentNullException("sid");
            }
            IntPtr sidPtr = IntPtr.Zero;
            byte[] bytes;
            try {
                sidPtr = GetSidPtr(sid.m_sid);
                // In the binary layout, byte 1 holds the subauthority count. The revision, the
                // count and the six-byte identifier authority take 8 bytes, and each subauthority
                // takes 4. Example: S-1-5-21-1-2-3-500 has five subauthorities, giving 8 + 5 * 4 =
                // 28 bytes.
                byte subAuthSize = Marshal.ReadByte(sidPtr, 1);
                bytes = new byte[(8 + (subAuthSize * 4))];
                for (int i = 0; (i < bytes.Length); i++) {
                    // Copies byte by byte out of the native buffer, which the finally block frees
                    // right afterwards.
                    bytes[i] = Marshal.ReadByte(sidPtr, i);
                }
            }
            finally {
                FreeSidPtr(sidPtr);
            }
            return bytes;
        }
        
        public override string ToString() {
            return m_sid;
        }
        
        /// <summary>
        /// SetLastError on each import lets the callers above read the failure code through
        /// Marshal.GetHRForLastWin32Error.
        /// </summary>
        private static class NativeMethods {
            
            [DllImport("advapi32", CharSet=CharSet.Auto, SetLastError=true)]
            internal static extern bool ConvertSidToStringSid(IntPtr pSID, [Out()] [In()] ref string pStringSid);
            
            [DllImport("advapi32.dll", SetLastError=true)]
            internal static extern bool ConvertStringSidToSid(string StringSid, out IntPtr ptrSid);
            
            [DllImport("advapi32.dll", SetLastError=true)]
            internal static extern bool EqualPrefixSid(IntPtr pSid1, IntPtr pSid2);
            
            [DllImport("kernel32.dll", SetLastError=true)]
            internal static extern IntPtr LocalFree(IntPtr hMem);
        }
    }

    /// <summary>
    /// Maps the string form of well-known SIDs to display names taken from the Resources strings.
    /// </summary>
    public class SpecialGroup {
        
        /// <summary>
        /// Shared and only read after the static constructor fills it. Keys compare ignoring case
        /// under the invariant culture, the same rule Sid.Equals uses.
        /// </summary>
        private static Dictionary<string, SpecialGroup> g_groupsBySid;
        
        private string m_name;
        
        private string m_sid;
        
        public string Name {
            get {
                return m_name;
            }
        }
        
        static SpecialGroup() {
            // Dictionary.Add throws on a repeated key, so adding a duplicate SID below would make
            // the type initializer fail, and every later use of SpecialGroup would throw
            // TypeInitializationException.
            g_groupsBySid = new Dictionary<string, SpecialGroup>(StringComparer.InvariantCultureIgnoreCase);
            SpecialGroup group = new SpecialGroup {
                m_name = Resources.SidNameAnonymous, 
                m_sid = "S-1-5-7"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameAuthenticatedUser, 
                m_sid = "S-1-5-11"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameBatch, 
                m_sid = "S-1-5-3"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameConsoleLogon, 
                m_sid = "S-1-2-1"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameCreatorGroup, 
                m_sid = "S-1-3-1"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameCreatorGroupServer, 
                m_sid = "S-1-3-3"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameCreatorOwner, 
                m_sid = "S-1-3-0"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameCreatorOwnerServer, 
                m_sid = "S-1-3-2"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameDialup, 
                m_sid = "S-1-5-1"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameDigestAuthentication, 
                m_sid = "S-1-5-64-21"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameEnterpriseControllers, 
                m_sid = "S-1-5-9"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameInteractive, 
                m_sid = "S-1-5-4"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameIUSR, 
                m_sid = "S-1-5-17"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameLocal, 
                m_sid = "S-1-2-0"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameLocalService, 
                m_sid = "S-1-5-19"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameLocalSystem, 
                m_sid = "S-1-5-18"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameNetwork, 
                m_sid = "S-1-5-2"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameNetworkService, 
                m_sid = "S-1-5-20"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameNtlmAuthentication, 
                m_sid = "S-1-5-64-10"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameOtherOrganization, 
                m_sid = "S-1-5-1000"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameOwnerRights, 
                m_sid = "S-1-3-4"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameProxy, 
                m_sid = "S-1-5-8"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameRemoteLogonId, 
                m_sid = "S-1-5-14"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameRestrictedCode, 
                m_sid = "S-1-5-12"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameSChannelAuthentication, 
                m_sid = "S-1-5-64-14"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameSelf, 
                m_sid = "S-1-5-10"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameService, 
                m_sid = "S-1-5-6"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameTerminalServer, 
                m_sid = "S-1-5-13"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameThisOrganization, 
                m_sid = "S-1-5-15"
            };
            g_groupsBySid.Add(group.m_sid, group);
            group = new SpecialGroup {
                m_name = Resources.SidNameWorld, 
                m_sid = "S-1-1-0"
            };
            // Thirty entries in all, each pairing a resource name with its SID text.
            g_groupsBySid.Add(group.m_sid, group);
        }
        
        /// <summary>
        /// Protected, so code outside the class hierarchy cannot create groups; the table holds
        /// only the instances made in the static constructor.
        /// </summary>
        protected SpecialGroup() {
        }
        
        public static SpecialGroup Get(SecurityIdentifier sid) {
            SpecialGroup group = null;
            if ((sid != null)) {
                // Looks up by SecurityIdentifier.Value and leaves group null for a SID that is not
                // in the table, so both a null SID and an unknown SID give null.
                g_groupsBySid.TryGetValue(sid.Value, out group);
            }
            return group;
        }
        
        public static bool IsSpecialSid(SecurityIdentifier sid) {
            bool isSpecial = false;
            if ((sid != null)) {
                // The same lookup as Get, reporting only whether the SID is present; a null SID
                // gives false.
                isSpecial = g_groupsBySid.ContainsKey(sid.Value);
            }
            return isSpecial;
        }
    }
}
