using System;
using System.Runtime.InteropServices;

namespace TaldaNo.Connector.Core.WindowsApi
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SecureBufferInternal
    {
        public int Count;     // Size of the buffer, in bytes
        public BufferType Type;       // Type of the buffer
        /// <summary>
        /// SysInt marshals the pointer at native width: 4 bytes in a 32-bit process, 8 in a 64-bit
        /// one.
        /// </summary>
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr Buffer;  // Pointer to the buffer
    }
}
