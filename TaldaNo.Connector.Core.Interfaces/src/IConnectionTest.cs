/*
 * Declares one ping call that returns a long rather than a success flag.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public interface IConnectionTest
    {
        long TestPing();
    }
}
