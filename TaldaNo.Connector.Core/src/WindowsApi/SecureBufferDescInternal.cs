using System;
using System.Runtime.InteropServices;

namespace TaldaNo.Connector.Core.WindowsApi
{
    /// <summary>
    /// Sequential layout keeps the fields in this order so the struct marshals to the native buffer
    /// descriptor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SecureBufferDescInternal
    {
        /// <summary>
        /// Put this in Version before passing the descriptor.
        /// </summary>
        public const int ApiVersion = 0;

        // Version number
        public int Version;

        // Number of buffers
        public int NumBuffers;

        // Pointer to array of buffers
        public IntPtr Buffers;
    }
}
