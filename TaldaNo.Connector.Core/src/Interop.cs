using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

namespace TaldaNo.Connector.Core
{
    public  static partial class Interop
    {
        #region Wrapper Methods

        #region IPC

        /// <summary>
        /// Turns a bare machine name into the IPC share path, so "srv" becomes "\\srv\IPC$". Any
        /// value that already starts with two backslashes is left unchanged. So a caller passing
        /// "\\srv" keeps exactly "\\srv".
        /// </summary>
        private static void NormalizeMachineNameIpc(ref string host)
        {
            var pathNameHost = host.StartsWith(@"\\");
            if (pathNameHost == false)
                host = string.Format(@"\\{0}\IPC$", host.TrimStart('\\'));
        }
        /// <summary>
        /// The host is passed as the domain name argument of NetUserChangePassword. The old
        /// password must be correct, unlike SetLocalUserPasswordIpc, which needs no old password.
        /// </summary>
        public static WindowsStatus ChangeLocalUserPasswordIpc(string host, string userName, string oldPassword, string newPassword)
        {
            return WindowsStatus.Create(Interop.SafeNativeMethods.NetUserChangePassword(host, userName, oldPassword, newPassword));
        }

        /// <summary>
        /// Success means the account exists on the host. UserNotFound or another status carries the
        /// reason it does not, or why the check failed. Level 0 asks only for the name, which is
        /// the smallest structure.
        /// </summary>
        public static WindowsStatus CheckLocalUserExistsIpc(string host, string userName)
        {
            IntPtr bufPtr;
            var userInfoResult = WindowsStatus.Create(Interop.SafeNativeMethods.NetUserGetInfo(host, userName, 0, out bufPtr));

            // The buffer is freed before the result is inspected, so no path leaks it.
            Interop.SafeNativeMethods.NetApiBufferFree(bufPtr);

            return userInfoResult;
        }

        /// <summary>
        /// Opens an authenticated session to the remote IPC share. The NetUser calls that follow
        /// run under these credentials. Close the session again with DeleteIPCConnection.
        /// </summary>
        public static WindowsStatus CreateIPCConnection(string host, string userName, string password)
        {
           

            NormalizeMachineNameIpc(ref host);
            SafeNativeMethods.NETRESOURCE myNetResource = new SafeNativeMethods.NETRESOURCE
                                     {
                                         type = SafeNativeMethods.ResourceType.RESOURCETYPE_ANY,
                                         displayType = SafeNativeMethods.ResourceDisplayType.RESOURCEDISPLAYTYPE_NETWORK,
                                         scope = SafeNativeMethods.ResourceScope.RESOURCE_GLOBALNET,
                                         usage = SafeNativeMethods.ResourceUsage.RESOURCEUSAGE_CONNECTABLE,
                                         localName = null,
                                         remoteName = host
                                     };
            
            return WindowsStatus.Create(Interop.SafeNativeMethods.WNetAddConnection2(myNetResource, password, userName, SafeNativeMethods.ConnectionFlags.CONNECT_UPDATE_RECENT));
        }

        /// <summary>
        /// This always builds "\\host\IPC$" from the name after trimming its leading backslashes,
        /// so "srv" and "\\srv" both give "\\srv\IPC$". It forces the disconnect even if files are
        /// still open, and it leaves the user profile unchanged.
        /// </summary>
        public static WindowsStatus DeleteIPCConnection(string host)
        {

            //Break the IPC conenction.
            return WindowsStatus.Create(Interop.SafeNativeMethods.WNetCancelConnection2(string.Format(@"\\{0}\IPC$", host.TrimStart('\\')), SafeNativeMethods.ConnectionFlags.CONNECT_UPDATE_NOTHING, true));

        }

        #endregion

        /// <summary>
        /// Reports true only when this machine is joined to a domain. A workgroup, an unjoined
        /// machine or an unknown state all give false. A null server name means the local machine.
        /// </summary>
        public static bool DomainJoinedCheck()
        {

            var joinStatus = SafeNativeMethods.NetJoinStatus.NetSetupUnknownStatus;
            var pDomain = IntPtr.Zero;

            var res = SafeNativeMethods.NetGetJoinInformation(null, out pDomain, out joinStatus);

            // NetGetJoinInformation returns its error code directly. The exception is built from
            // the last Win32 error instead, which can differ from res.
            if (res != 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            // The name buffer is allocated by netapi32 and has to be freed with NetApiBufferFree,
            // even though only the join status is used.
            if (pDomain != IntPtr.Zero)
                Interop.SafeNativeMethods.NetApiBufferFree(pDomain);

            return joinStatus == SafeNativeMethods.NetJoinStatus.NetSetupDomainName;
        }

        public static bool CloseHandle(IntPtr handle)
        {
            return Interop.SafeNativeMethods.CloseHandle(handle);
        }

        /// <summary>
        /// Reverses Encrypt using the exchange key of the same machine-wide container. The
        /// container name, provider and provider type must match the ones used to encrypt, or the
        /// key will differ.
        /// </summary>
        public static byte[] Decrypt(byte[] encrypted, string containerName, string providername, uint providerType)
        {
            const uint AT_KEYEXCHANGE = 1;
            using (var safeCrypt = Interop.SafeCryptProvHandle.AcquireMachineContext(containerName, providername, providerType))
            {
                var key = IntPtr.Zero;

                try
                {
                    if (!Interop.SafeNativeMethods.CryptGetUserKey(safeCrypt,
                        AT_KEYEXCHANGE, ref key))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    // CryptDecrypt works in place. A copy keeps the caller's ciphertext intact,
                    // even when decryption fails partway.
                    var temp = new byte[encrypted.Length];
                    encrypted.CopyTo(temp, 0);
                    var bytesRead = temp.Length;

                    if (!Interop.SafeNativeMethods.CryptDecrypt(
                        key,
                        IntPtr.Zero,
                        true,
                        0,
                        temp,
                        ref bytesRead))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    // After the final block the provider sets bytesRead to the plaintext length
                    // without padding, which can be shorter than the input. Only that many bytes
                    // are returned. For example, 16 bytes of ciphertext can yield 10.
                    var retVal = new byte[bytesRead];
                    Buffer.BlockCopy(temp, 0, retVal, 0, bytesRead);
                    return retVal;
                }
                finally
                {
                    // The key handle comes from the provider context. It is destroyed here, before
                    // the using block releases that context.
                    if (key != IntPtr.Zero)
                        Interop.SafeNativeMethods.CryptDestroyKey(key);
                }
            }
        }

        /// <summary>
        /// Encrypts with the exchange key of a machine-wide key container, in two passes. The first
        /// pass only asks for the ciphertext size. The second pass encrypts in place into a buffer
        /// of that size. The caller's array is never changed.
        /// </summary>
        public static byte[] Encrypt(byte[] data, string containerName, string providername, uint providerType)
        {
            const uint AT_KEYEXCHANGE = 1;
            const int ERROR_MORE_DATA = 234;
            using (var safeCrypt = Interop.SafeCryptProvHandle.AcquireMachineContext(containerName, providername, providerType))
            {
                var key = IntPtr.Zero;

                try
                {
                    if (!Interop.SafeNativeMethods.CryptGetUserKey(safeCrypt,
                        AT_KEYEXCHANGE, ref key))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    // On input this holds the plaintext length. After the sizing call it holds the
                    // ciphertext length, which can exceed the input because of block padding. For
                    // example, 10 bytes under a 16-byte block cipher come back as 16.
                    var dataLen = data.Length;

                    // With a buffer length of zero the provider cannot write the result, so it
                    // reports the needed size in dataLen. ERROR_MORE_DATA is the expected outcome
                    // of this call, and only other errors abort.
                    if (!Interop.SafeNativeMethods.CryptEncrypt(
                        key,
                        IntPtr.Zero,
                        true,
                        0,
                        data,
                        ref dataLen, 0))
                    {
                        int lastErr = Marshal.GetLastWin32Error();

                        if (lastErr != ERROR_MORE_DATA)
                            throw new Win32Exception(lastErr);

                    }

                    // The buffer is sized for the ciphertext, and the plaintext is copied to its
                    // front. The tail stays zero until the provider writes padding into it.
                    var temp = new byte[dataLen];
                    data.CopyTo(temp, 0);

                    // dataLen must be reset to the plaintext length before the real pass.
                    // Otherwise the provider would treat the padded size from the sizing call as
                    // data to encrypt.
                    dataLen = data.Length;
                    if (!Interop.SafeNativeMethods.CryptEncrypt(
                           key,
                           IntPtr.Zero,
                           true,
                           0,
                           temp,
                           ref dataLen, temp.Length))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    // The whole buffer is returned because it was sized exactly to the length the
                    // provider reported.
                    return temp;
                }
                finally
                {
                    if (key != IntPtr.Zero)
                        Interop.SafeNativeMethods.CryptDestroyKey(key);
                }
            }
        }

        /// <summary>
        /// Returns the identity of the account that owns the process. The token is opened with
        /// query access only, which is enough to build a WindowsIdentity. WindowsIdentity keeps its
        /// own duplicate of the token, so closing the token in the finally block leaves the
        /// returned identity usable.
        /// </summary>
        public static WindowsIdentity GetProcessOwner(this Process process)
        {
            Interop.SafeTokenHandle token = null;
            const uint TOKEN_QUERY = 0x0008;
            try
            {
                // Failure is detected through the return value, and the thread's last Win32 error
                // gives its reason. So this call must stay directly before the read of the last
                // error, with no other interop call in between.
                bool opened = Interop.SafeNativeMethods.OpenProcessToken(process.Handle, TOKEN_QUERY, out token);
                int res = Marshal.GetLastWin32Error();
                if (!opened)
                {
                    throw new Win32Exception(res, "OpenProcessToken failed for process with name " + process.ProcessName + ". Process Id is " + process.Id);
                }
                return new WindowsIdentity(token.DangerousGetHandle());
            }
            finally
            {
                // The token is closed only if it was opened. Process.Handle itself belongs to the
                // Process object and is not released here.
                if (token != null && !token.IsInvalid && !token.IsClosed)
                    token.Close();
            }
        }

        public static SafeProfileTokenHandle LoadUserProfile(SafeTokenHandle userToken)
        {
            return LoadUserProfile(userToken.DangerousGetHandle());
        }

        /// <summary>
        /// Loads the profile of the user behind the token and returns a handle that unloads it
        /// again. The token must stay open for as long as the returned handle lives, because that
        /// handle keeps only the raw pointer.
        /// </summary>
        public static SafeProfileTokenHandle LoadUserProfile(IntPtr userToken)
        {
            using (WindowsIdentity wid = new WindowsIdentity(userToken))
            {
                SafeNativeMethods.PROFILEINFO pi = new SafeNativeMethods.PROFILEINFO();
                // LoadUserProfile rejects the structure unless dwSize holds its marshalled size.
                // So this must be set before the call, and it must follow any change to the
                // PROFILEINFO fields.
                pi.dwSize = Marshal.SizeOf(pi);
                pi.dwFlags = 1;
                // The user name is taken from the token itself, so it always matches the account
                // whose profile gets loaded.
                pi.lpUserName = wid.Name;

                if (!Interop.SafeNativeMethods.LoadUserProfile(userToken, ref pi))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                // The profile handle is paired with the raw token pointer. The safe handle needs
                // both values to unload the profile.
                return new SafeProfileTokenHandle(pi.hProfile, userToken);
            }
        }

        /// <summary>
        /// Uses the default logon provider.
        /// </summary>
        public static SafeTokenHandle LogonUser(SafeNativeMethods.LogonType type, string username, string domain, string password)
        {
            return LogonUser(type, SafeNativeMethods.LogonProvider.Default, username, domain, password);
        }

        /// <summary>
        /// Logs the user on and returns an owned token, which the caller must dispose. It throws a
        /// Win32Exception on failure, for example a wrong password or a disabled account.
        /// </summary>
        public static SafeTokenHandle LogonUser(SafeNativeMethods.LogonType type, SafeNativeMethods.LogonProvider provider, string username, string domain, string password)
        {
            // A name containing '@' is treated as a user principal name. LogonUser requires the
            // domain argument to be null in that form, so any domain the caller passed is dropped.
            if (username.Contains('@'))
                domain = null;

            SafeTokenHandle token;

            if (!Interop.SafeNativeMethods.LogonUser(
                username,
                domain,
                password,
                (int)type,
                (int)provider,
                out token))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return token;
        }

        /// <summary>
        /// Creates an interactive logon. The resulting token can be used for LoadUserProfile.
        /// </summary>
        public static SafeTokenHandle LogonUserInteractive(string username, string domain, string password)
        {
            return LogonUser(SafeNativeMethods.LogonType.Interactive, username, domain, password);
        }

        /// <summary>
        /// Creates a NewCredentials logon. The returned token keeps the caller's local identity and
        /// uses the given credentials only for outbound network access.
        /// </summary>
        public static SafeTokenHandle LogonUserNewCredentials(string username, string domain, string password)
        {
            return LogonUser(SafeNativeMethods.LogonType.NewCredentials, username, domain, password);
        }

        /// <summary>
        /// Creates a NetworkClearText logon. The password is kept with the logon session, so the
        /// token can authenticate further network hops.
        /// </summary>
        public static SafeTokenHandle LogonUserWithCleartext(string username, string domain, string password)
        {
            return LogonUser(SafeNativeMethods.LogonType.NetworkClearText, username, domain, password);
        }

        /// <summary>
        /// Translates between virtual-key codes, scan codes and characters, in the direction
        /// selected by mapType.
        /// </summary>
        public static uint MapVirtualKey(uint ucode, SafeNativeMethods.MapVkType mapType)
        {
            return Interop.SafeNativeMethods.MapVirtualKey(ucode, (uint)mapType);
        }



        /// <summary>
        /// Orders byte arrays by length first and by content only when the lengths are equal. So
        /// {9} sorts before {0,0} whatever the bytes are. The same reference, including two nulls,
        /// gives 0, and null sorts before any array.
        /// </summary>
        public static int MemoryCompare(byte[] b1, byte[] b2)
        {
            if (b1 == b2)
                return 0;
            if (b1 == null && b2 != null)
                return -1;

            if (b2 == null && b1 != null)
                return 1;
            if (b1.Length < b2.Length)
                return -1;
            if (b2.Length < b1.Length)
                return 1;

            // Both arrays have the same length here, so memcmp never reads past the end of either
            // one. The sign of the result follows memcmp, not a fixed -1 or 1.
            return Interop.SafeNativeMethods.memcmp(b1, b2, b1.Length);



        }

        /// <summary>
        /// Returns raw ticks. To convert them to seconds, divide by the value from
        /// QueryPerformanceFrequency.
        /// </summary>
        public static long QueryCurrentPerformanceCounter()
        {
            long t = 0;
            SafeNativeMethods.QueryPerformanceCounter(out t);
            return t;
        }

        /// <summary>
        /// Sets a new password without knowing the old one. This needs administrative rights on the
        /// host, for example through an IPC session opened by CreateIPCConnection. Level 1003 must
        /// match the USER_INFO_1003 structure passed here.
        /// </summary>
        public static WindowsStatus SetLocalUserPasswordIpc(string host, string userName, string newPassword)
        {
            var usrInfo = new Interop.SafeNativeMethods.USER_INFO_1003
            {
                sPassword = newPassword
            };

            // If the call fails, this receives the index of the parameter NetUserSetInfo rejected.
            // Only the status is passed on to the caller.
            uint fails;
            return WindowsStatus.Create(Interop.SafeNativeMethods.NetUserSetInfo(host, userName, 1003, ref usrInfo, out fails));
        }

        #endregion

        /// <summary>
        /// Owns a CryptoAPI provider context, which is released with CryptReleaseContext. A null
        /// handle counts as invalid and is never released.
        /// </summary>
        public sealed class SafeCryptProvHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            private const int NTE_EXISTS = -2146893809;
            private const uint CRYPT_NEWKEYSET = 0x00000008;
            private const uint CRYPT_MACHINE_KEYSET = 0x00000020;
            private SafeCryptProvHandle() : base(true) { }

            public SafeCryptProvHandle(IntPtr handle)
                : base(true)
            {
                SetHandle(handle);
            }

            /// <summary>
            /// Opens the named key container in the machine key store, not the user's store, so
            /// every account on the machine resolves to the same keys. It first tries to create the
            /// container. If that fails, it opens the existing one.
            /// </summary>
            internal static SafeCryptProvHandle AcquireMachineContext(string keyContainerName, string providerName, uint providerType)
            {
                SafeCryptProvHandle provHandle;

                const uint dwFlags = CRYPT_MACHINE_KEYSET;

                bool acquireSuccess = SafeNativeMethods.CryptAcquireContextW(
                    out provHandle,
                    keyContainerName,
                    providerName,
                    providerType,
                    dwFlags | CRYPT_NEWKEYSET);

                // This captures the error of the create attempt. Only the error of the second
                // attempt decides whether to throw.
                int lastError = Marshal.GetLastWin32Error();
                if (!acquireSuccess)
                {
                    // This second attempt runs when creating failed, for instance because the
                    // container already exists. It opens the existing container with the same
                    // flags, minus the request for a new keyset.
                    acquireSuccess = SafeNativeMethods.CryptAcquireContextW(
                        out provHandle,
                        keyContainerName,
                        providerName,
                        providerType,
                        dwFlags);

                    if (!acquireSuccess)
                    {
                        int lastError2 = Marshal.GetLastWin32Error();

                        // Only NTE_EXISTS passes without an exception. Any other failure becomes a
                        // CryptographicException carrying the Win32 code.
                        if (lastError2 != NTE_EXISTS)
                        {
                            throw new CryptographicException(lastError2);
                        }
                    }
                }

                return provHandle;
            }
            protected override bool ReleaseHandle()
            {
                return Interop.SafeNativeMethods.CryptReleaseContext(handle, 0);
            }
        }

        /// <summary>
        /// Wraps a profile handle from LoadUserProfile together with the token it was loaded for.
        /// UnloadUserProfile needs both values. The wrapper never closes the token.
        /// </summary>
        public sealed class SafeProfileTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            private SafeTokenHandle m_userHandle = null;
            private IntPtr m_dangerousUserHandle = IntPtr.Zero;
            private SafeProfileTokenHandle()
                : base(false)
            {
            }

            public SafeProfileTokenHandle(IntPtr handle, SafeTokenHandle userTokenHandle) : base(true)
            {
                this.handle = handle;
                m_userHandle = userTokenHandle;
            }

            public SafeProfileTokenHandle(IntPtr handle, IntPtr userToken)
                : base(true)
            {
                this.handle = handle;
                m_dangerousUserHandle = userToken;
            }

            /// <summary>
            /// The SafeTokenHandle is used when one was given, and otherwise the raw token pointer.
            /// With neither, there is nothing to unload, and the release still counts as a success.
            /// </summary>
            protected override bool ReleaseHandle()
            {
                if (m_userHandle != null)
                    return SafeNativeMethods.UnloadUserProfile(m_userHandle.DangerousGetHandle(), handle);

                if (m_dangerousUserHandle == IntPtr.Zero)
                    return true;

                return SafeNativeMethods.UnloadUserProfile(m_dangerousUserHandle, handle);
            }
        }

        /// <summary>
        /// Owns a kernel token handle from LogonUser or OpenProcessToken, and closes it with
        /// CloseHandle. Only P/Invoke creates it, through the private constructor.
        /// </summary>
        public sealed class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            private SafeTokenHandle()
                : base(true)
            {
            }

            protected override bool ReleaseHandle()
            {
                return CloseHandle(handle);
            }
        }

        public static class SafeNativeMethods
        {
            public const int ErrorSuccess = 0;

            #region Advanced API Definitions

            /// <summary>
            /// Changes the service config.
            /// </summary>
            /// <param name="hService">Safe handle for the Service object.</param>
            /// <param name="nServiceType">Specifies the type of service.</param>
            /// <param name="nStartType">Specifies when to start the service. </param>
            /// <param name="nErrorControl">Severity of the error, and action taken, if this service fails to start.</param>
            /// <param name="lpBinaryPathName">The fully qualified path to the service binary file.
            ///  The path can also include arguments for an auto-start service. </param>
            /// <param name="lpLoadOrderGroup">Pointer to null-terminated strings that contain the names of the load ordering group of which the service is a member.
            ///  Specify NULL if the service is not a member of a load ordering group.</param>
            /// <param name="lpdwTagId">When the call returns, the lpdwTagID parameter receives a tag value that is unique in the group specified in the 
            /// lpLoadOrderGroup parameter. Specify NULL if you are not changing the existing tag.</param>
            /// <param name="lpDependencies">Pointer to a double null-terminated array of null-separated names of services or load ordering groups that the Service Control Manager (SCM) must start before this service.
            /// Specify NULL or an empty string if the service has no dependencies. Dependency on a group means that this service can run if at least one member of the group is running after an attempt to start all members of the group. You must prefix group names with SC_GROUP_IDENTIFIER so that they can be distinguished from a service name, because services and service groups share the same name space.</param>
            /// <param name="lpServiceStartName"> Name of the account under which the service should run:
            ///  User Account:  Use an account name in the form DomainName\UserName. The service process will be logged on as this user.
            ///                  If the account belongs to the built-in domain, you can specify .\UserName.
            ///  Local System account:  Use LocalSystem.
            ///  Virtual Account:  Use NT SERVICE\ServiceName.
            ///  Managed Service Account:  Use DomainName\AccountName$.
            /// </param>
            /// <param name="lpPassword">password to service account.</param>
            /// <param name="lpDisplayName">The display name to be used by service control programs
            /// </param>
            /// <returns>If the change of configuration is success, it returns a non-zero value.
            /// If the function fails, the return value is zero.</returns>
            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool ChangeServiceConfig(
                SafeHandle hService,
                UInt32 nServiceType,
                UInt32 nStartType,
                UInt32 nErrorControl,
                String lpBinaryPathName,
                String lpLoadOrderGroup,
                IntPtr lpdwTagId,
                [In] char[] lpDependencies,
                String lpServiceStartName,
                String lpPassword,
                String lpDisplayName);

            /// <summary>
            /// This declaration is marked as a reliable call, so it can run inside ReleaseHandle
            /// during finalization.
            /// </summary>
            [DllImport("kernel32.dll"), ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SuppressUnmanagedCodeSecurity]
            internal static extern bool CloseHandle(IntPtr handle);

            [DllImport("advapi32.dll", EntryPoint = "CryptAcquireContextW", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern bool CryptAcquireContextW(out SafeCryptProvHandle hCryptProv, [In] string pszContainer, [In] string pszProvider, [In] uint dwProvType, [In] uint dwFlags);
            [DllImport("advapi32.dll", EntryPoint = "CryptDecrypt", SetLastError = true)]
            internal static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref int pdwDataLen);

            [DllImport("advapi32.dll", EntryPoint = "CryptDestroyKey", CharSet = CharSet.Auto)]
            internal static extern bool CryptDestroyKey([In] IntPtr hKey);

            [DllImport("advapi32.dll", EntryPoint = "CryptEncrypt", SetLastError = true)]
            internal static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref int pdwDataLen, int dwBufLen);

            [DllImport("advapi32.dll", EntryPoint = "CryptGetUserKey", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern bool CryptGetUserKey(SafeCryptProvHandle hCryptProv, uint pdwKeySpec, ref IntPtr hKey);

            [DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext")]
            internal static extern bool CryptReleaseContext(IntPtr hCryptProv, uint dwFlags);

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTPAPI_VERSION
            {
                internal HTTPAPI_VERSION(ushort majorVersion, ushort minorVersion)
                {
                    HttpApiMajorVersion = majorVersion;
                    HttpApiMinorVersion = minorVersion;
                }

                internal ushort HttpApiMajorVersion;
                internal ushort HttpApiMinorVersion;
            }

            [DllImport("httpapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern UInt32 HttpDeleteServiceConfiguration(
                IntPtr serviceIntPtr,
                HTTP_SERVICE_CONFIG_ID configId,
                IntPtr pConfigInformation,
                int configInformationLength,
                IntPtr pOverlapped);

            [DllImport("httpapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern UInt32 HttpInitialize(
                HTTPAPI_VERSION version,
                UInt32 flags,
                IntPtr pReserved);

            [DllImport("httpapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern UInt32 HttpQueryServiceConfiguration(
                IntPtr serviceIntPtr,
                HTTP_SERVICE_CONFIG_ID configId,
                IntPtr pInputConfigInfo,
                int inputConfigInfoLength,
                IntPtr pOutputConfigInfo,
                int outputConfigInfoLength,
                out int pReturnLength,
                IntPtr pOverlapped);

            [DllImport("httpapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern UInt32 HttpSetServiceConfiguration(
                IntPtr serviceIntPtr,
                HTTP_SERVICE_CONFIG_ID configId,
                IntPtr pConfigInformation,
                int configInformationLength,
                IntPtr pOverlapped);

            [DllImport("httpapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern UInt32 HttpTerminate(
                UInt32 Flags,
                IntPtr pReserved);

            [DllImport("userenv.dll", SetLastError = true, CharSet = CharSet.Auto)]
            internal static extern bool LoadUserProfile(IntPtr hToken, ref PROFILEINFO lpProfileInfo);

            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool LogonUser(
                string lpszUsername,
                string lpszDomain,
                string lpszPassword,
                int dwLogonType,
                int dwLogonProvider,
                out SafeTokenHandle phToken);

            [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
            internal static extern uint MapVirtualKey(uint uCode, uint uMapType);
            /// <summary>
            /// memcmp uses the C calling convention, so Cdecl is required. The arrays are pinned
            /// for the duration of the call.
            /// </summary>
            [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = false, ThrowOnUnmappableChar = false)]
            internal static extern int memcmp(byte[] b1, byte[] b2, long count);
            [DllImport("netapi32.dll")]
            internal static extern int NetApiBufferFree(IntPtr buffer);
            [DllImport("netapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern int NetGetJoinInformation(string server, out IntPtr domain, out NetJoinStatus status);

            /// <summary>
            /// The netapi32 calls return Win32 or NERR status codes. These are mapped onto NtStatus
            /// so that WindowsStatus.Create can interpret them.
            /// </summary>
            [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            internal static extern NtStatus NetUserChangePassword([MarshalAs(UnmanagedType.LPWStr)] string domainName, [MarshalAs(UnmanagedType.LPWStr)] string userName, [MarshalAs(UnmanagedType.LPWStr)] string oldPassword, [MarshalAs(UnmanagedType.LPWStr)] string newPassword);

            [DllImport(@"netapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            internal static extern NtStatus NetUserGetInfo(
                [MarshalAs(UnmanagedType.LPWStr)] string ServerName,
                [MarshalAs(UnmanagedType.LPWStr)] string UserName,
                int level,
                // Must be 0
                out IntPtr buf);
            [DllImport(@"netapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            internal static extern NtStatus NetUserSetInfo(
                [MarshalAs(UnmanagedType.LPWStr)] string domainName,
                [MarshalAs(UnmanagedType.LPWStr)] string userName,
                int level,
                ref USER_INFO_1003 buf,
                out uint parm_err);

            [DllImport(@"netapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            internal static extern NtStatus NetWkstaGetInfo(
                [MarshalAs(UnmanagedType.LPWStr)] string serverName,
                int level,
                out IntPtr buf);

            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool OpenProcessToken(
                IntPtr processHandle,
                uint desiredAccess,
                out SafeTokenHandle tokenHandle);

            /// <summary>
            /// The field order and the Auto character set must match the native PROFILEINFO.
            /// hProfile is filled in by LoadUserProfile.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public struct PROFILEINFO
            {
                public int dwSize;
                public int dwFlags;
                public string lpUserName;
                public string lpProfilePath;
                public string lpDefaultPath;
                public string lpServerName;
                public string lpPolicyPath;
                public IntPtr hProfile;
            }

            [DllImport("Kernel32.dll")]
            internal static extern bool QueryPerformanceCounter(out long lpPerformanceCount);
            [DllImport("Kernel32.dll")]
            internal static extern bool QueryPerformanceFrequency(out long lpFrequency);

            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool QueryServiceConfig(SafeHandle hService,
                IntPtr intPtrQueryConfig,
                uint cbBufSize,
                out uint pcbBytesNeeded);

            [DllImport("userenv.dll", SetLastError = true, CharSet = CharSet.Auto)]
            internal static extern bool UnloadUserProfile(IntPtr hToken, IntPtr hProfile);


            /// <summary>
            /// The connection declarations marshal strings as ANSI, so names and passwords pass
            /// through the ANSI code page. The NetUser declarations use Unicode.
            /// </summary>
            [DllImport("mpr.dll", CharSet = CharSet.Ansi)]
            public static extern NtStatus WNetAddConnection2(NETRESOURCE netResource, string password, string userName, ConnectionFlags flags);
            [DllImport("mpr.dll", CharSet = CharSet.Ansi)]
            public static extern NtStatus WNetCancelConnection2(string resourceName, ConnectionFlags flags, bool force);
            #endregion

            #region Native API structure Definitions

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_QUERY
            {
                internal HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
                internal HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
                internal uint dwToken;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_SNI_QUERY
            {
                internal HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
                internal HTTP_SERVICE_CONFIG_SSL_SNI_KEY KeyDesc;
                internal uint dwToken;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_KEY
            {
                internal IntPtr pIpPort;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_SNI_KEY
            {
                internal SOCKADDR_STORAGE IpPort;
                internal string Host;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_SET
            {
                internal HTTP_SERVICE_CONFIG_SSL_KEY KeyDesc;
                internal HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_SNI_SET
            {
                internal HTTP_SERVICE_CONFIG_SSL_SNI_KEY KeyDesc;
                internal HTTP_SERVICE_CONFIG_SSL_PARAM ParamDesc;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_CCS_QUERY
            {
                internal HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
                internal HTTP_SERVICE_CONFIG_SSL_CCS_KEY KeyDesc;
                internal uint dwToken;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_CCS_KEY
            {
                internal SOCKADDR_STORAGE LocalAddress;
            }

            /// <summary>
            /// The order matters because the native API uses these positions as the numeric IDs.
            /// </summary>
            internal enum HTTP_SERVICE_CONFIG_ID
            {
                HttpServiceConfigIPListenList = 0,
                HttpServiceConfigSslCertInfo,
                HttpServiceConfigUrlAclInfo,
                HttpServiceConfigTimeout,
                HttpServiceConfigCache,
                HttpServiceConfigSslSniCertInfo,
                HttpServiceConfigSslCcsCertInfo,
                HttpServiceConfigMax
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_SSL_PARAM
            {
                internal int SslHashLength;
                internal IntPtr pSslHash;
                internal Guid AppId;
                [MarshalAs(UnmanagedType.LPWStr)]
                internal string pSslCertStoreName;
                internal ClientCertCheckMode DefaultCertCheckMode;
                internal uint DefaultRevocationFreshnessTime;
                internal uint DefaultRevocationUrlRetrievalTimeout;
                [MarshalAs(UnmanagedType.LPWStr)]
                internal string pDefaultSslCtlIdentifier;
                [MarshalAs(UnmanagedType.LPWStr)]
                internal string pDefaultSslCtlStoreName;
                internal DefaultFlags DefaultFlags;
            }

            internal static class HttpConstants
            {
                internal const uint HTTP_INITIALIZE_CONFIG = 0x00000002;
                internal const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NEGOTIATE_CLIENT_CERT = 0x00000002;
                internal const uint HTTP_SERVICE_CONFIG_SSL_FLAG_NO_RAW_FILTER = 0x00000004;
            }

            internal struct HTTP_SERVICE_CONFIG_URLACL_KEY
            {
                [MarshalAs(UnmanagedType.LPWStr)]
                internal string UrlPrefix;
            }

            internal struct HTTP_SERVICE_CONFIG_URLACL_PARAM
            {
                [MarshalAs(UnmanagedType.LPWStr)]
                internal string StringSecurityDescriptor;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_URLACL_QUERY
            {
                public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
                public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
                public uint dwToken;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_URLACL_SET
            {
                internal HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
                internal HTTP_SERVICE_CONFIG_URLACL_PARAM ParamDesc;
            }

            internal enum HTTP_SERVICE_CONFIG_QUERY_TYPE
            {
                HttpServiceConfigQueryExact = 0,
                HttpServiceConfigQueryNext,
                HttpServiceConfigQueryMax
            }


            [StructLayout(LayoutKind.Sequential)]
            public struct SOCKADDR_STORAGE_UNUSED
            {
                public Int16 __ss_family;
                public UInt16 __ss_port;
                public byte b11;
                public byte b12;
                public byte b13;
                public byte b14;
                public Int64 __ss_align;
                public byte b2_000;
                public byte b2_001;
                public byte b2_002;
                public byte b2_003;
                public byte b2_004;
                public byte b2_005;
                public byte b2_006;
                public byte b2_007;
                public byte b2_008;
                public byte b2_009;
                public byte b2_010;
                public byte b2_011;
                public byte b2_012;
                public byte b2_013;
                public byte b2_014;
                public byte b2_015;
                public byte b2_016;
                public byte b2_017;
                public byte b2_018;
                public byte b2_019;
                public byte b2_020;
                public byte b2_021;
                public byte b2_022;
                public byte b2_023;
                public byte b2_024;
                public byte b2_025;
                public byte b2_026;
                public byte b2_027;
                public byte b2_028;
                public byte b2_029;
                public byte b2_030;
                public byte b2_031;
                public byte b2_032;
                public byte b2_033;
                public byte b2_034;
                public byte b2_035;
                public byte b2_036;
                public byte b2_037;
                public byte b2_038;
                public byte b2_039;
                public byte b2_040;
                public byte b2_041;
                public byte b2_042;
                public byte b2_043;
                public byte b2_044;
                public byte b2_045;
                public byte b2_046;
                public byte b2_047;
                public byte b2_048;
                public byte b2_049;
                public byte b2_050;
                public byte b2_051;
                public byte b2_052;
                public byte b2_053;
                public byte b2_054;
                public byte b2_055;
                public byte b2_056;
                public byte b2_057;
                public byte b2_058;
                public byte b2_059;
                public byte b2_060;
                public byte b2_061;
                public byte b2_062;
                public byte b2_063;
                public byte b2_064;
                public byte b2_065;
                public byte b2_066;
                public byte b2_067;
                public byte b2_068;
                public byte b2_069;
                public byte b2_070;
                public byte b2_071;
                public byte b2_072;
                public byte b2_073;
                public byte b2_074;
                public byte b2_075;
                public byte b2_076;
                public byte b2_077;
                public byte b2_078;
                public byte b2_079;
                public byte b2_080;
                public byte b2_081;
                public byte b2_082;
                public byte b2_083;
                public byte b2_084;
                public byte b2_085;
                public byte b2_086;
                public byte b2_087;
                public byte b2_088;
                public byte b2_089;
                public byte b2_090;
                public byte b2_091;
                public byte b2_092;
                public byte b2_093;
                public byte b2_094;
                public byte b2_095;
                public byte b2_096;
                public byte b2_097;
                public byte b2_098;
                public byte b2_099;
                public byte b2_100;
                public byte b2_101;
                public byte b2_102;
                public byte b2_103;
                public byte b2_104;
                public byte b2_105;
                public byte b2_106;
                public byte b2_107;
                public byte b2_108;
                public byte b2_109;
                public byte b2_110;
                public byte b2_111;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct SOCKADDR_STORAGE
            {
                internal Int16 __ss_family;
                internal UInt16 __ss_port;
                internal byte[] __ss_pad1;
                internal Int64 __ss_align;
                internal byte[] __ss_pad2;
            }

            /// <summary>
            /// These values mirror the Win32 CONNECT_ flags and can be combined.
            /// </summary>
            [Flags]
            public enum ConnectionFlags : uint
            {
                CONNECT_UPDATE_NOTHING = 0x00000000,
                CONNECT_UPDATE_PROFILE = 0x00000001,
                CONNECT_UPDATE_RECENT = 0x00000002,
                CONNECT_TEMPORARY = 0x00000004,
                CONNECT_INTERACTIVE = 0x00000008,
                CONNECT_PROMPT = 0x00000010,
                CONNECT_NEED_DRIVE = 0x00000020,
                CONNECT_REFCOUNT = 0x00000040,
                CONNECT_REDIRECT = 0x00000080,
                CONNECT_LOCALDRIVE = 0x00000100,
                CONNECT_CURRENT_MEDIA = 0x00000200,
                CONNECT_DEFERRED = 0x00000400,
                CONNECT_COMMANDLINE = 0x00000800,
                CONNECT_CMD_SAVECRED = 0x00001000,
                CONNECT_CRED_RESET = 0x00002000,
                CONNECT_RESERVED = 0xFF000000
            }

            /// <summary>
            /// This is a class, not a struct, so it is marshalled by reference as a pointer, which
            /// is what WNetAddConnection2 expects. The field order must match the native
            /// NETRESOURCE.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class NETRESOURCE
            {
                public ResourceScope scope;
                public ResourceType type;
                public ResourceDisplayType displayType;
                public ResourceUsage usage;
                public string localName;
                public string remoteName;
                public string comment;
                public string provider;
            }

            public enum LogonType : int
            {
                Interactive = 2,
                Network = 3,
                Batch = 4,
                Service = 5,
                Unlock = 7,
                NetworkClearText = 8,
                NewCredentials = 9
            }

            public enum LogonProvider : int
            {
                Default = 0,
                WinNT35 = 1,
                WinNT40 = 2,
                WinNT50 = 3
            }

            public class QUERY_SERVICE_CONFIG
            {
                public uint dwServiceType;
                public uint dwStartType;
                public uint dwErrorControl;
                public string lpBinaryPathName;
                public string lpLoadOrderGroup;
                public uint dwTagID;
                public string lpDependencies;
                public string lpServiceStartName;
                public string lpDisplayName;
            }

            /// <summary>
            /// Defines constant for many of the API calls in this document.
            /// </summary>
            public enum ServiceConfigRights : uint
            {
                SERVICE_QUERY_CONFIG = 0x00000001,
                SERVICE_CHANGE_CONFIG = 0x00000002,
                SC_MANAGER_ALL_ACCESS = 0xF003F,
                SERVICE_NO_CHANGE = 0xffffffff,
            }

            public enum ResourceDisplayType : uint
            {
                RESOURCEDISPLAYTYPE_GENERIC = 0x00000000,
                RESOURCEDISPLAYTYPE_DOMAIN = 0x00000001,
                RESOURCEDISPLAYTYPE_SERVER = 0x00000002,
                RESOURCEDISPLAYTYPE_SHARE = 0x00000003,
                RESOURCEDISPLAYTYPE_FILE = 0x00000004,
                RESOURCEDISPLAYTYPE_GROUP = 0x00000005,
                RESOURCEDISPLAYTYPE_NETWORK = 0x00000006,
                RESOURCEDISPLAYTYPE_ROOT = 0x00000007,
                RESOURCEDISPLAYTYPE_SHAREADMIN = 0x00000008,
                RESOURCEDISPLAYTYPE_DIRECTORY = 0x00000009,
                RESOURCEDISPLAYTYPE_TREE = 0x0000000A,
                RESOURCEDISPLAYTYPE_NDSCONTAINER = 0x0000000B
            }

            public enum ResourceScope : uint
            {
                RESOURCE_CONNECTED = 0x00000001,
                RESOURCE_GLOBALNET = 0x00000002,
                RESOURCE_REMEMBERED = 0x00000003,
                RESOURCE_RECENT = 0x00000004,
                RESOURCE_CONTEXT = 0x00000005
            }

            public enum ResourceType : uint
            {
                RESOURCETYPE_ANY = 0x00000000,
                RESOURCETYPE_DISK = 0x00000001,
                RESOURCETYPE_PRINT = 0x00000002,
                RESOURCETYPE_RESERVED = 0x00000008,
                RESOURCETYPE_UNKNOWN = 0xFFFFFFFF
            }

            [Flags]
            public enum ResourceUsage : uint
            {
                RESOURCEUSAGE_CONNECTABLE = 0x00000001,
                RESOURCEUSAGE_CONTAINER = 0x00000002,
                RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
                RESOURCEUSAGE_SIBLING = 0x00000008,
                RESOURCEUSAGE_ATTACHED = 0x00000010,
                RESOURCEUSAGE_ALL = (RESOURCEUSAGE_CONNECTABLE | RESOURCEUSAGE_CONTAINER | RESOURCEUSAGE_ATTACHED),
            }

            /// <summary>
            /// Only NetSetupDomainName counts as joined in DomainJoinedCheck.
            /// </summary>
            public enum NetJoinStatus
            {
                NetSetupUnknownStatus = 0,
                NetSetupUnjoined = 1,
                NetSetupWorkgroupName = 2,
                NetSetupDomainName = 3
            }

            public struct SockAddr
            {
                public UInt16 Family;
                public byte[] Data;
            }

            public struct SockAddrIn
            {
                public UInt16 Family;
                public UInt16 Port;
                public UInt32 Addr;
                public byte[] Zero;
            }

            public struct SockAddrIn6
            {
                public UInt16 Family;
                public UInt16 Port;
                public UInt32 FlowInfo;
                public byte[] Addr;
                public UInt32 ScopeId;
            }

            public struct USER_INFO_0
            {
                [MarshalAs(UnmanagedType.LPWStr)]
                public string usri0_name;
            }

            /// <summary>
            /// This is the level 1003 layout for NetUserSetInfo, which carries only the password.
            /// </summary>
            public struct USER_INFO_1003
            {
                [MarshalAs(UnmanagedType.LPWStr)]
                public string sPassword;
            }

            public struct WKSTA_USER_INFO_102
            {
                public uint platformId;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string computername;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string domainName;
                public int majorVersion;
                public int minorVersion;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string logonServer;
                public int loggedOnUsers;
            }


            /// <summary>
            /// Despite its name, this enum holds Win32 error codes, NERR codes (base 2000) and
            /// Winsock codes, all returned as plain numbers. Values absent from the enum can still
            /// arrive, because a cast does not check them.
            /// </summary>
            public enum NtStatus : uint
            {
                /// <summary>
                /// OK
                /// </summary>
                Success = 0x0,
                /// <summary>
                /// AccessDenied
                /// </summary>
                AccessDenied = 0x5,
                /// <summary>
                /// The network request is not supported.
                /// </summary>
                RequestNotSupported = 0x32,
                /// <summary>
                /// The network path cannot be located.
                /// </summary>
                CannotFindNetworkPath = 0x33,
                /// <summary>
                /// Duplicate name exists on the network.
                /// </summary>
                DuplicateNameConnectionFailed = 0x34,
                /// <summary>
                /// The specified network path is not found.
                /// </summary>
                NetworkPathNotFound = 0x35,
                /// <summary>
                /// The network is busy.
                /// </summary>
                NetworkBusy = 0x36,
                /// <summary>
                /// The specified network resource or device is no longer available.
                /// </summary>
                SpecifiedNetworkResourceOrDeviceNotAvailable = 0x37,
                /// <summary>
                /// The network BIOS command limit has been reached.
                /// </summary>
                NetBiosCommandLimitReached = 0x38,
                /// <summary>
                /// A network adapter hardware error occurred.
                /// </summary>
                NicError = 0x39,
                /// <summary>
                /// The specified server cannot perform the requested operation.
                /// </summary>
                ServerCannotPerformRequestedOperation = 0x3A,
                /// <summary>
                /// An unexpected network error occurred.
                /// </summary>
                UnexpectedNetworkError = 0x3B,
                /// <summary>
                /// The specified network name is no longer available.
                /// </summary>
                NetworkNameNoLongerAvailable = 0x40,
                /// <summary>
                /// The network access is denied.
                /// </summary>
                NetworkAccessDenied = 0x41,
                /// <summary>
                /// The network resource type is not correct.
                /// </summary>
                NetworkResourceTypeIncorrect = 0x42,
                /// <summary>
                /// The network name cannot be found.
                /// </summary>
                NetworkNameNotFound = 0x43,
                /// <summary>
                /// The network BIOS session limit was exceeded.
                /// </summary>
                NetBiosSessionLimitExceeded = 0x45,
                /// <summary>
                /// The remote server is paused or is processing a startup operation.
                /// </summary>
                RemoteServerPausedOrStarting = 0x46,
                /// <summary>
                /// No more connections can be made to this remote computer at this time
                /// because there are already as many connections as the computer can accept.
                /// </summary>
                NoMoreConnectionsAvailableToRemoteServer = 0x47,
                /// <summary>
                /// The specified password is invalid.
                /// </summary>
                InvalidPassword = 0x56,
                /// <summary>
                /// The parameter is incorrect.
                /// </summary>
                InvalidParameter = 0x57,
                /// <summary>
                /// The system call level is not correct.
                /// </summary>
                InvalidLevel = 0x7C,
                /// <summary>
                /// Unable to open the network connection profile.
                /// </summary>
                CannotOpenProfile = 0x4B5,
                /// <summary>
                /// The network connection profile is corrupted.
                /// </summary>
                BadProfile = 0x4B6,
                /// <summary>
                /// An extended error has occurred.
                /// </summary>
                ExtendedError = 0x4C0,
                /// <summary>
                /// Multiple connections to a server or shared resource by the same user,
                /// using more than one user name, are not allowed.
                /// Disconnect all previous connections to the server or shared resource
                /// and try again.
                /// </summary>
                MultipleConnections = 0x4CB,
                /// <summary>
                /// The requested operation cannot be performed on a Microsoft Windows NT
                /// administration account.
                /// </summary>
                OperationDisallowedOnAdministrativeAccount = 0x51A,
                /// <summary>
                /// Unable to update the password.  The value provided as the current password
                /// is incorrect.
                /// </summary>
                IncorrectCurrentPassword = 0x51B,
                /// <summary>
                /// Unable to update the password.  The value provided for the
                /// new password contains values that are not allowed in passwords.
                /// </summary>
                UnableToUpdatePasswordInvalidCharacters = 0x51C,
                /// <summary>
                /// Unable to update the password.  The value provided for the new password
                /// does not meet the length, complexity, or history requirements of the
                /// domain.
                /// </summary>
                UnableToUpdatePasswordPolicy = 0x51D,
                /// <summary>
                /// The user name or password is incorrect.
                /// </summary>
                UsernameOrPasswordIsIncorrect = 0x51E,
                /// <summary>
                /// The user is restricted and cannot log on to the computer.
                /// </summary>
                AccountRestrictionsPreventSignin = 0x51F,
                AccountInvalidWorkstation = 0x521,
                AccountPasswordExpired = 0x522,
                AccountDisabled = 0x523,
                /// <summary>
                /// The workstation is configured for Windows NT Authentication (preventing it
                /// from authenticating with a Windows 2000 domain controller) and the domain
                /// controller does not have an account for the user.
                /// </summary>
                CantAccessDomainInfo = 0x54F,
                /// <summary>
                /// The specified network address could not be used.
                /// </summary>
                InvalidNetAddr = 0x6AB,
                UserMustChangePasswordBeforeSigningIn = 0x76B,
                /// <summary>
                /// The user's account has been locked because of too many failed sign-in
                /// attempts.
                /// </summary>
                UserAccountLockedOut = 0x76D,
                /// <summary>
                /// The format of the specified user name is invalid.
                /// </summary>
                /// <remarks>
                /// NERR Base (2000) + 202
                /// </remarks>
                BadUsername = 0x82A,
                /// <remarks>
                /// NERR Base (2000) + 203.
                /// </remarks>
                BadPassword = 0x82B,
                /// <summary>
                /// The specified user account does not exist.
                /// </summary>
                UserNotFound = 0x875,
                /// <summary>
                /// The operation is allowed only on the primary domain controller of the domain.
                /// </summary>
                NotPrimary = 0x87A,
                /// <summary>
                /// This operation is not allowed on this special group.
                /// </summary>
                SpeGroupOp = 0x882,
                /// <summary>
                /// This user is not cached in user accounts database on this machine.
                /// </summary>
                NotInCache = 0x883,
                /// <summary>
                /// The user already belongs to this group.
                /// </summary>
                UserInGroup = 0x88C,
                /// <summary>
                /// The user does not belong to this group.
                /// </summary>
                UserNotInGroup = 0x88D,
                /// <summary>
                /// This user account is undefined.
                /// </summary>
                AccountUndefined = 0x88E,
                /// <summary>
                /// This user account has expired.
                /// </summary>
                AccountExpired = 0x88F,
                /// <summary>
                /// The user is not allowed to log on from this workstation.
                /// </summary>
                InvalidWorkstation = 0x890,
                /// <summary>
                /// The user is not allowed to log on at this time.
                /// </summary>
                InvalidLogonHours = 0x891,
                /// <summary>
                /// The password of this user has expired.
                /// </summary>
                PasswordExpired = 0x892,
                /// <summary>
                /// The password of this user cannot change.
                /// </summary>
                PasswordCantChange = 0x893,
                /// <summary>
                /// This password cannot be used now.
                /// </summary>
                PasswordHistConflict = 0x894,
                /// <summary>
                /// The password does not meet the password policy requirements. Check the
                /// minimum password length, password complexity and password history requirements.
                /// </summary>
                PasswordPolicyViolation = 0x895,
                /// <summary>
                /// This SAM object is not connected to server.
                /// </summary>
                NotConnected = 0x89A,
                /// <summary>
                /// This computer name is invalid.
                /// </summary>
                InvalidComputer = 0x92F,
                /// <summary>
                /// This operation is not allowed when there are open files on the connection.
                /// </summary>
                OpenFiles = 0x971,
                /// <summary>
                /// The device is being accessed by an active process.
                /// </summary>
                DeviceInUse = 0x974,
                /// <summary>
                /// This operation is not allowed on the last administrative account.
                /// </summary>
                LastAdmin = 0x994,
                /// <summary>
                /// The directory service is not running.
                /// </summary>
                DirectoryServiceUnavailable = 0x200F,
                /// <summary>
                /// The network is not present or not started.
                /// </summary>
                NetworkDown = 0x271A,
                /// <summary>
                /// There is not a route to the specified host or network.
                /// </summary>
                NetworkIsUnreachable = 0x271B,
                /// <summary>
                /// A connection has been aborted.
                /// </summary>
                ConnectionAborted = 0x271D,
                /// <summary>
                /// A connection attempt failed because the connected party did not properly
                /// respond after a period, or the established connection failed because
                /// the connected host has failed to respond.
                /// </summary>
                ConnectionTimedout = 0x2726,
                /// <summary>
                /// No connection could be made because the target computer actively refused
                /// it.
                /// </summary>
                ConnectionRefused = 0x2727,
                /// <summary>
                /// Cannot translate a name.
                /// </summary>
                CannotTranslateName = 0x2728,
                /// <summary>
                /// Name component or name was too long.
                /// </summary>
                NameTooLong = 0x2729,
                /// <summary>
                /// A socket operation failed because the destination host is down. A socket
                /// operation encountered a dead host. Networking activity on the local host
                /// has not been initiated. These conditions are more likely to be indicated
                /// by the error WSAETIMEDOUT.
                /// </summary>
                HostIsDown = 0x272A,
                /// <summary>
                /// A socket operation was attempted to an unreachable host. See WSAENETUNREACH.
                /// </summary>
                HostIsUnreachable = 0x272B,
                /// <summary>
                /// No such host is known. The name is not an official host name or alias,
                /// or it cannot be found in the database(s) being queried. This error may
                /// also be returned for protocol and service queries, and means that the specified
                /// name could not be found in the relevant database.
                /// </summary>
                HostNotFound = 0x2AF9,
                /// <summary>
                /// Valid name, no data record of requested type. The requested name is valid
                /// and was found in the database, but it does not have the correct associated
                /// data being resolved for. The usual example for this is a hostname - > address
                /// translation attempt (using gethostbyname or WSAAsyncGetHostByname) which
                /// uses the DNS (Domain Name Server). An MX record is returned but no A record
                /// - indicating the host itself exists, but is not directly reachable.
                /// </summary>
                NoDataRecord = 0x2AFC,
                /// <summary>
                /// This value lies outside the code ranges listed above. It serves as a catch-all
                /// status.
                /// </summary>
                UnknownError = 0x8FFFFFFF
            }

            public enum MapVkType : uint
            {
                MAPVK_TO_VSC = 0x0,
                MAPVK_VSC_TO_VK = 0x1,
                MAPVK_VK_TO_CHAR = 0x2,
                MAPVK_VSC_TO_VK_EX = 0x3,
                MAPVK_VK_TO_VSC_EX = 0x4
            }

            #endregion
        }
    }
}
