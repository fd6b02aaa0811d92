namespace TaldaNo.Connector.Core.Interfaces
{
    /// <summary>
    /// Base contract that IInternalProxy extends.
    /// </summary>
    public interface IPingable
    {
        /// <summary>
        /// Indicates if the specific object is online and responding to requests.
        /// </summary>
        /// <returns>True if the service is online.</returns>
        bool Ping();
    }
}
