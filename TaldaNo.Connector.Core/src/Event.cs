namespace TaldaNo.Connector.Core
{
    /// <summary>
    /// Event logging entry point beside Log; Log skips its frames when it names the caller.
    /// </summary>
    public static class Event
    {
    }
}
