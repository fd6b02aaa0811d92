namespace TaldaNo.Connector.Core.Interfaces.WebDAV
{
    /// <summary>
    /// Qualified name of a WebDAV property: its local name and its XML namespace.
    /// </summary>
    public class PropertyName
    {
        public string Name { get; set; }

        public string Namespace { get; set; }
    }
}
