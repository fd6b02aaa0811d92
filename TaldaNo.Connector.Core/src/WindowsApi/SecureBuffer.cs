/*
 * Pairs a byte array with a buffer type and records the array's length when the buffer is
 * constructed.
 */
using System;

namespace TaldaNo.Connector.Core.WindowsApi
{
   public class SecureBuffer
    {
        public byte[] Buffer { get; set; }
        public int Length { get; internal set; }
        public BufferType Type { get; set; }

        public SecureBuffer(byte[] buffer, BufferType type)
        {
            Buffer = buffer;
            Type = type;
            // A null buffer throws here, and assigning Buffer later leaves Length unchanged.
            Length = Buffer.Length;
        }
    }
}
