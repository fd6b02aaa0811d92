/*
 * Data representation values; Network is zero and Native sets bit 4 (0x10).
 */
namespace TaldaNo.Connector.Core.WindowsApi
{
    public enum SecureBufferDataRep : int
    {
        Network = 0x00000000,
        Native = 0x00000010
    }
}
