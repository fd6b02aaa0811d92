using System;
using System.Runtime.InteropServices;

namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// SSPI handles and the first leg of a client security context (secur32, Windows only); the
    /// credentials and later legs are in WindowsApi.Interop.
    /// </summary>
    public static partial class Interop
    {
        public sealed class SafeCredentialHandle : SafeHandle
        {
            internal WindowsApi.Interop.SecHandle Handle;

            public SafeCredentialHandle() : base(IntPtr.Zero, true)
            {
            }

            public override bool IsInvalid
            {
                get { return Handle.IsZero; }
            }

            protected override bool ReleaseHandle()
            {
                return WindowsApi.Interop.FreeCredentials(ref Handle);
            }
        }

        public sealed class SafeContextHandle : SafeHandle
        {
            internal WindowsApi.Interop.SecHandle Handle;

            public SafeContextHandle() : base(IntPtr.Zero, true)
            {
            }

            public override bool IsInvalid
            {
                get { return Handle.IsZero; }
            }

            protected override bool ReleaseHandle()
            {
                return WindowsApi.Interop.DeleteContext(ref Handle);
            }
        }

        /// <summary>
        /// Starts a Negotiate, Kerberos or NTLM context for the service principal name; token is
        /// the first message to send.
        /// </summary>
        public static SafeContextHandle InitializeClientSecurityContext(string package, string spn, SafeCredentialHandle creds,
            out byte[] token, out DateTime expiry)
        {
            SafeContextHandle context = new SafeContextHandle();
            try
            {
                WindowsApi.Interop.InitializeContext(creds, context, spn, out token, out expiry);
                return context;
            }
            catch
            {
                context.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Answers a Digest challenge (the text after "Digest ") for the target URI; token is the
        /// Authorization value to send.
        /// </summary>
        public static SafeContextHandle InitializeClientSecurityContextDigest(string package, string target, SafeCredentialHandle creds,
            byte[] challenge, out byte[] token, out DateTime expiry)
        {
            SafeContextHandle context = new SafeContextHandle();
            try
            {
                WindowsApi.Interop.InitializeDigestContext(creds, context, target, challenge, out token, out expiry);
                return context;
            }
            catch
            {
                context.Dispose();
                throw;
            }
        }
    }
}
