namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Unlike most contracts here, this class has no [Serializable] attribute, so BinaryFormatter
    /// rejects it.
    /// </summary>
    public class ServiceBusData
    {
        /// <summary>
        /// Key that is used to authenticate with Service Bus
        /// </summary>
        public string IssuerKey { get; set; }

        /// <summary>
        /// Issuer name used to authenticate with Service Bus
        /// </summary>
        public string IssuerName { get; set; }

        /// <summary>
        /// Server Bus Name space
        /// </summary>
        public string NameSpace { get; set; }

        /// <summary>
        /// Path where the messages are Posted and Read from
        /// </summary>
        public string PathSegment { get; set; }

        /// <summary>
        /// Version of the Server Bus
        /// </summary>
        public string Version { get; set; }

        public string ApiKey { get; set; }
    }
}
