/*
 * Wraps the secur32 SSPI calls a client needs to authenticate over HTTP: acquiring outbound
 * credentials, then stepping a security context one leg at a time. Every Acquire overload ends in
 * AcquireCredentials, which either fills a SafeCredentialHandle or disposes it and returns false.
 * Every context method ends in the private InitializeContext, which pins the input tokens, calls
 * InitializeSecurityContext, completes the token when SSPI asks and copies the output token into
 * managed memory. A caller acquires credentials first, then calls a context method once per leg,
 * feeding each server token back in until false comes back. FreeCredentials and DeleteContext
 * release the raw handles.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CoreInterop = TaldaNo.Connector.Core.Interop;

namespace TaldaNo.Connector.Core.WindowsApi
{
    /// <summary>
    /// Client side of the SSPI handshake (secur32, Windows only): credentials and the steps of a
    /// security context, with tokens passed in SecureBuffers.
    /// </summary>
    public static class Interop
    {
        /// <summary>
        /// Values from the SSPI headers. The informational statuses are positive and errors are
        /// negative, so InitializeContext can treat any status below zero as a failure.
        /// </summary>
        private const int SECPKG_CRED_OUTBOUND = 2;
        private const int SEC_WINNT_AUTH_IDENTITY_UNICODE = 2;
        private const int SEC_E_OK = 0;
        private const int SEC_I_CONTINUE_NEEDED = 0x00090312;
        private const int SEC_I_COMPLETE_NEEDED = 0x00090313;
        private const int SEC_I_COMPLETE_AND_CONTINUE = 0x00090314;
        /// <summary>
        /// Context request flags, OR'ed together. InitializeContext adds ISC_REQ_ALLOCATE_MEMORY to
        /// every request so SSPI allocates the output token itself, and its finally block frees
        /// that token with FreeContextBuffer.
        /// </summary>
        private const int ISC_REQ_ALLOCATE_MEMORY = 0x00000100;
        private const int ISC_REQ_CONNECTION = 0x00000800;
        private const int ISC_REQ_USE_HTTP_STYLE = 0x01000000;

        /// <summary>
        /// Used only when AcquireCredentialsHandle fails; context failures are thrown instead of
        /// logged.
        /// </summary>
        private static readonly ILogger s_logger = CoreLogger.GetLogger("WindowsApi.Interop");

        /// <summary>
        /// SSPI CredHandle / CtxtHandle.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SecHandle
        {
            /// <summary>
            /// Two pointer-sized words, laid out sequentially so the struct matches the native
            /// handle and can be passed by ref or by pointer.
            /// </summary>
            public IntPtr Lower;
            public IntPtr Upper;

            /// <summary>
            /// True only for the struct's default value, with both words zero.
            /// </summary>
            public bool IsZero
            {
                get { return Lower == IntPtr.Zero && Upper == IntPtr.Zero; }
            }
        }

        /// <summary>
        /// Marshalled with Unicode strings to match the SEC_WINNT_AUTH_IDENTITY_UNICODE value set
        /// in Flags.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SecWinntAuthIdentity
        {
            public string User;
            public int UserLength;
            public string Domain;
            public int DomainLength;
            public string Password;
            public int PasswordLength;
            public int Flags;
        }

        /// <summary>
        /// Credentials of the current process.
        /// </summary>
        public static bool AcquireClientCredentialsHandle(string package, out CoreInterop.SafeCredentialHandle creds, out DateTime expiry)
        {
            // Goes through the import that takes IntPtr auth data, so no explicit identity is
            // sent.
            return AcquireCredentials(package, null, null, out creds, out expiry);
        }

        public static bool AcquireClientCredentialsHandle(string package, string username, string password, string domain,
            out CoreInterop.SafeCredentialHandle creds, out DateTime expiry)
        {
            // Same as the next overload, with a null principal name.
            return AcquireClientCredentialsHandle(package, null, username, password, domain, out creds, out expiry);
        }

        public static bool AcquireClientCredentialsHandle(string package, string principal, string username, string password, string domain,
            out CoreInterop.SafeCredentialHandle creds, out DateTime expiry)
        {
            // Lengths count characters, so username "bob" gives UserLength 3, and a null string
            // gives 0.
            SecWinntAuthIdentity identity = new SecWinntAuthIdentity
            {
                User = username,
                UserLength = username == null ? 0 : username.Length,
                Domain = domain,
                DomainLength = domain == null ? 0 : domain.Length,
                Password = password,
                PasswordLength = password == null ? 0 : password.Length,
                Flags = SEC_WINNT_AUTH_IDENTITY_UNICODE
            };
            // Wrapped as a nullable so that AcquireCredentials picks the import that takes the
            // identity by ref.
            return AcquireCredentials(package, principal, identity, out creds, out expiry);
        }

        /// <summary>
        /// Feeds the server's challenge into the context; returns true while the server expects
        /// another leg.
        /// </summary>
        public static bool StepClientSecurityContext(string package, CoreInterop.SafeContextHandle context, byte[] serverToken,
            string targetHost, CoreInterop.SafeCredentialHandle creds, out byte[] token, out DateTime expiry)
        {
            // Same target name as the first leg (CoreInterop.InitializeClientSecurityContext).
            return InitializeContext(creds, context, string.Format(@"HTTP/{0}", targetHost), ISC_REQ_CONNECTION,
                out token, out expiry, new SecureBuffer(serverToken ?? new byte[0], BufferType.Token));
        }

        /// <summary>
        /// First leg of Negotiate, Kerberos or NTLM: no input.
        /// </summary>
        internal static bool InitializeContext(CoreInterop.SafeCredentialHandle creds, CoreInterop.SafeContextHandle context,
            string target, out byte[] token, out DateTime expiry)
        {
            // With no input buffers, the input descriptor handed to SSPI is null.
            return InitializeContext(creds, context, target, ISC_REQ_CONNECTION, out token, out expiry);
        }

        /// <summary>
        /// Digest answer to an HTTP challenge: the challenge, the request method and an empty entity body.
        /// </summary>
        internal static bool InitializeDigestContext(CoreInterop.SafeCredentialHandle creds, CoreInterop.SafeContextHandle context,
            string target, byte[] challenge, out byte[] token, out DateTime expiry)
        {
            // ISC_REQ_USE_HTTP_STYLE asks for the HTTP form of Digest. The method goes in as the
            // ASCII bytes of "CONNECT", and the empty Parameters buffer is the entity body.
            return InitializeContext(creds, context, target, ISC_REQ_CONNECTION | ISC_REQ_USE_HTTP_STYLE, out token, out expiry,
                new SecureBuffer(challenge, BufferType.Token),
                new SecureBuffer(System.Text.Encoding.ASCII.GetBytes("CONNECT"), BufferType.Parameters),
                new SecureBuffer(new byte[0], BufferType.Parameters));
        }

        /// <summary>
        /// True only on SEC_E_OK; nothing is thrown either way.
        /// </summary>
        internal static bool FreeCredentials(ref SecHandle handle)
        {
            return FreeCredentialsHandle(ref handle) == SEC_E_OK;
        }

        /// <summary>
        /// True only on SEC_E_OK; nothing is thrown either way.
        /// </summary>
        internal static bool DeleteContext(ref SecHandle handle)
        {
            return DeleteSecurityContext(ref handle) == SEC_E_OK;
        }

        /// <summary>
        /// Acquires outbound credentials into a fresh SafeCredentialHandle. On any status other
        /// than SEC_E_OK it logs the code in hex, disposes the handle and hands back null with
        /// false, so callers must check the result before using creds. Expiry is set in both cases.
        /// </summary>
        private static bool AcquireCredentials(string package, string principal, SecWinntAuthIdentity? identity,
            out CoreInterop.SafeCredentialHandle creds, out DateTime expiry)
        {
            creds = new CoreInterop.SafeCredentialHandle();
            long expiryTime;
            int status;
            if (identity.HasValue)
            {
                SecWinntAuthIdentity authData = identity.Value;
                // A local copy is needed because a nullable's Value cannot be passed by ref.
                status = AcquireCredentialsHandle(principal, package, SECPKG_CRED_OUTBOUND, IntPtr.Zero, ref authData, IntPtr.Zero, IntPtr.Zero, ref creds.Handle, out expiryTime);
            }
            else
            {
                status = AcquireCredentialsHandle(principal, package, SECPKG_CRED_OUTBOUND, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref creds.Handle, out expiryTime);
            }
            expiry = ToDateTime(expiryTime);

            if (status != SEC_E_OK)
            {
                s_logger.WarnFormat("AcquireCredentialsHandle for {0} failed: 0x{1:X8}", package, status);
                creds.Dispose();
                creds = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs one InitializeSecurityContext call on the context (creating it on the first call)
        /// and returns true when the package asks for another leg.
        /// </summary>
        private static unsafe bool InitializeContext(CoreInterop.SafeCredentialHandle creds, CoreInterop.SafeContextHandle context,
            string target, int contextReq, out byte[] token, out DateTime expiry, params SecureBuffer[] input)
        {
            // One pin per input array, kept so that finally can release each one even when pinning
            // stops partway; entries never pinned report IsAllocated false.
            GCHandle[] pins = new GCHandle[input.Length];
            // Reserves at least one slot. With zero inputs the descriptor is not handed to SSPI,
            // because a null pointer is passed in its place.
            SecureBufferInternal* inBuffers = stackalloc SecureBufferInternal[Math.Max(input.Length, 1)];
            // Only Type is set, so the buffer pointer and count start at zero. SSPI fills both
            // because of ISC_REQ_ALLOCATE_MEMORY, and a pointer still at zero tells finally there
            // is nothing to free.
            SecureBufferInternal outBuffer = new SecureBufferInternal { Type = BufferType.Token };
            // The descriptors and outBuffer live on the stack, which does not move, so they need
            // no pinning.
            SecureBufferDescInternal outDesc = new SecureBufferDescInternal { Version = SecureBufferDescInternal.ApiVersion, NumBuffers = 1, Buffers = (IntPtr)(&outBuffer) };
            SecureBufferDescInternal inDesc = new SecureBufferDescInternal { Version = SecureBufferDescInternal.ApiVersion, NumBuffers = input.Length, Buffers = (IntPtr)inBuffers };
            try
            {
                for (int i = 0; i < input.Length; i++)
                {
                    // Pinned so the managed arrays stay at fixed addresses while native code reads
                    // them through the raw pointers.
                    pins[i] = GCHandle.Alloc(input[i].Buffer, GCHandleType.Pinned);
                    inBuffers[i] = new SecureBufferInternal { Count = input[i].Length, Type = input[i].Type, Buffer = pins[i].AddrOfPinnedObject() };
                }

                int attributes;
                long expiryTime;
                int status;
                // Both handles are fixed because SSPI reads the credential in place and writes the
                // context straight into context.Handle.
                fixed (SecHandle* credHandle = &creds.Handle)
                fixed (SecHandle* contextHandle = &context.Handle)
                {
                    // On the first leg the context is still invalid, so null is passed as the
                    // existing context and SSPI creates a new one in contextHandle. Later legs
                    // pass the same handle as both input and output.
                    status = InitializeSecurityContext(credHandle, context.IsInvalid ? null : contextHandle, target,
                        contextReq | ISC_REQ_ALLOCATE_MEMORY, 0, SecureBufferDataRep.Network, input.Length == 0 ? null : &inDesc, 0,
                        contextHandle, &outDesc, out attributes, out expiryTime);

                    // These two statuses mean the output token must go through CompleteAuthToken
                    // before it is sent. A failure there is thrown at once.
                    if (status == SEC_I_COMPLETE_NEEDED || status == SEC_I_COMPLETE_AND_CONTINUE)
                    {
                        int completeStatus = CompleteAuthToken(contextHandle, &outDesc);
                        if (completeStatus != SEC_E_OK)
                            throw new Win32Exception(completeStatus);
                    }
                }
                expiry = ToDateTime(expiryTime);

                // Checked after completion and after expiry is set. Any negative status becomes a
                // Win32Exception carrying that code, and finally still frees the buffers.
                if (status < 0)
                    throw new Win32Exception(status);

                // Copied into managed memory because finally frees the native buffer. An empty
                // output gives a zero-length array, not null.
                token = new byte[outBuffer.Count];
                if (outBuffer.Count > 0)
                    Marshal.Copy(outBuffer.Buffer, token, 0, outBuffer.Count);

                // SEC_E_OK and SEC_I_COMPLETE_NEEDED both return false, meaning this was the last
                // leg.
                return status == SEC_I_CONTINUE_NEEDED || status == SEC_I_COMPLETE_AND_CONTINUE;
            }
            finally
            {
                // Runs on success and on throw alike, so neither the SSPI buffer nor any pin is
                // left behind.
                if (outBuffer.Buffer != IntPtr.Zero)
                    FreeContextBuffer(outBuffer.Buffer);
                foreach (GCHandle pin in pins)
                {
                    if (pin.IsAllocated)
                        pin.Free();
                }
            }
        }

        /// <summary>
        /// FILETIME counts 100-ns ticks since 1601. DateTime.FromFileTimeUtc throws for negative
        /// values and for values past DateTime.MaxValue, so both map to DateTime.MaxValue; for
        /// example, long.MaxValue returns MaxValue instead of throwing.
        /// </summary>
        private static DateTime ToDateTime(long fileTime)
        {
            // "Never expires" is a FILETIME past DateTime.MaxValue.
            return fileTime < 0 || fileTime >= DateTime.MaxValue.ToFileTimeUtc() ? DateTime.MaxValue : DateTime.FromFileTimeUtc(fileTime);
        }

        /// <summary>
        /// This import takes the auth data as IntPtr so that IntPtr.Zero can be passed. The next
        /// import marshals the identity struct by ref.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
        private static extern int AcquireCredentialsHandle(string principal, string package, int credentialUse, IntPtr logonId,
            IntPtr authData, IntPtr getKeyFn, IntPtr getKeyArgument, ref SecHandle credential, out long expiry);

        [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
        private static extern int AcquireCredentialsHandle(string principal, string package, int credentialUse, IntPtr logonId,
            ref SecWinntAuthIdentity authData, IntPtr getKeyFn, IntPtr getKeyArgument, ref SecHandle credential, out long expiry);

        /// <summary>
        /// Pointer parameters let the context and the input descriptor be null and let one handle
        /// serve as both input and output.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
        private static extern unsafe int InitializeSecurityContext(SecHandle* credential, SecHandle* context, string targetName,
            int contextReq, int reserved1, SecureBufferDataRep targetDataRep, SecureBufferDescInternal* input, int reserved2,
            SecHandle* newContext, SecureBufferDescInternal* output, out int contextAttributes, out long expiry);

        [DllImport("secur32.dll")]
        private static extern unsafe int CompleteAuthToken(SecHandle* context, SecureBufferDescInternal* token);

        [DllImport("secur32.dll")]
        private static extern int FreeContextBuffer(IntPtr buffer);

        [DllImport("secur32.dll")]
        private static extern int FreeCredentialsHandle(ref SecHandle credential);

        [DllImport("secur32.dll")]
        private static extern int DeleteSecurityContext(ref SecHandle context);
    }
}
