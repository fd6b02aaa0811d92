/*
 * Groups serialized directory entries into removed, added and changed lists; none is initialized,
 * so each reads null until assigned.
 */
using System.Collections.Generic;
using TaldaNo.Connector.Core.Data;

namespace TaldaNo.Connector.Core.Interfaces.DirectoryServices
{
    public class ADImportData
    {
        public List<SerializedDirectoryEntry> removed { get; set; }
        public List<SerializedDirectoryEntry> added { get; set; }
        public List<SerializedDirectoryEntry> changed { get; set; }
    }
}
