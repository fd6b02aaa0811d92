/*
 * Pairs a byte buffer with an int count, bytesRead.
 */
namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class FileReadResult
    {
        public byte[] buffer { get; set; }
        public int bytesRead { get; set; }
    }
}
