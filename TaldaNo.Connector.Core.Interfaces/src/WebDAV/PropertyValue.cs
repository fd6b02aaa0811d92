/*
 * Pairs a PropertyName with an optional string Value. Of the three constructors, one sets neither,
 * one sets only the name, and one sets both; any property left unset stays null.
 */
using System.Xml.Serialization;

namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    public class PropertyValue
    {
        public PropertyValue()
        {
        }

        public PropertyValue(PropertyName name)
        {
            QualifiedName = name;
        }

        public PropertyValue(PropertyName name, string value)
        {
            QualifiedName = name;
            Value = value;
        }
        public PropertyName QualifiedName { get; set; }

        public string Value { get; set; }
    }
}
