/*
 * Serializable group record with string GUID, name, OU, policy and SID, all null until set.
 */
using System;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable]
    public class EnrollmentGroupInfo
    {
        public String Guid { get; set; }

        public String Name { get; set; }

        public String Ou { get; set; }

        public String Policy { get; set; }

        public String Sid { get; set; }
    }
}
