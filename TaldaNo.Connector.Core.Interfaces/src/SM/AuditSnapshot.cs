/*
 * Carries one audit snapshot for XML serialization: Crc, Id, StartTime and EndTime are written as
 * XML attributes, while the NetworkScanInfo Snapshot becomes a child element.
 */
using System;
using System.Xml.Serialization;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    [Serializable]
    public class AuditSnapshot
    {
        [XmlAttribute]
        public Int64 Crc { get; set; }

        [XmlAttribute]
        public String EndTime { get; set; }

        [XmlAttribute]
        public String Id { get; set; }

        public NetworkScanInfo Snapshot { get; set; }

        [XmlAttribute]
        public String StartTime { get; set; }
    }
}
