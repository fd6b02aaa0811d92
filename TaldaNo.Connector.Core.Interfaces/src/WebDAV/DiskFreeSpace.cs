/*
 * Holds three byte counts for a disk as longs. The constructor sets each count to zero, which
 * their default values would already give.
 */
namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class DiskFreeSpace
    {
        public DiskFreeSpace()
        {
            this.freeBytesAvailable = 0L;
            this.totalNumberOfBytes = 0L;
            this.totalNumberOfFreeBytes = 0L;
        }

        public long freeBytesAvailable { get; set; }

        public long totalNumberOfBytes { get; set; }

        public long totalNumberOfFreeBytes { get; set; }

    }
}
