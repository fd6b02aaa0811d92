/*
 * Wraps a native status code, and optionally an exception, into one value whose success test,
 * equality and hash use only the code. Subclasses build it through the protected constructors,
 * while other callers use Create.
 */
using System;
using static TaldaNo.Connector.Core.Interop.SafeNativeMethods;


namespace TaldaNo.Connector.Core
{
    public class WindowsStatus
    {
        public Exception InnerException { get; private set; }
        public NtStatus NTStatus { get; private set; }

        /// <summary>
        /// An attached InnerException does not change the result, since only the status code is
        /// compared.
        /// </summary>
        public virtual bool Success { get { return NTStatus == NtStatus.Success; } }

        protected WindowsStatus(NtStatus status)
        {
            NTStatus = status;
        }

        /// <summary>
        /// An exception-only status is recorded as UnknownError, so Success is false for it.
        /// </summary>
        protected WindowsStatus(Exception e) : this(NtStatus.UnknownError)
        {
            InnerException = e;
        }

        protected WindowsStatus(NtStatus NTStatus, Exception InnerException)
        {
            this.NTStatus = NTStatus; this.InnerException = InnerException;
        }

        public static WindowsStatus Create(NtStatus ntStatus)
        {
            return new WindowsStatus(ntStatus);
        }

        public override bool Equals(object obj)
        {
            // The as cast turns any other type into null, so Equals returns false for it.
            return this == obj as WindowsStatus;
        }

        public override int GetHashCode()
        {
            // The hash uses only the code, to match == ignoring InnerException.
            return NTStatus.GetHashCode();
        }

        public static bool operator ==(WindowsStatus x, WindowsStatus y)
        {
            // Two nulls are equal; exactly one side null gives false.
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }
            else
            {
                return x.NTStatus == y.NTStatus;
            }
        }

        public static bool operator !=(WindowsStatus x, WindowsStatus y)
        {
            return !(x == y);
        }

        public override string ToString()
        {
            string str = NTStatus.ToString();
            if (InnerException != null)
            {
                // Only the exception's type is appended, not its message.
                str += String.Format(": {0}", InnerException.GetType());
            }
            return str;
        }
    }
}
