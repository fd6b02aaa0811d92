namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Defines the VerifyResult class.
    /// </summary>
    [System.Serializable]
    public class VerifyResult
    {
        /// <summary>
        /// The user obect
        /// </summary>
        public SerializedDirectoryEntry UserObect;
        /// <summary>
        /// The error code
        /// </summary>
        public int ErrorCode;
    }
}
