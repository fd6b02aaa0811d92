/*
 * Contract for sending a named call with JSON info and arguments, getting JSON back.
 */
namespace TaldaNo.Connector.Rpc
{
    public interface IRpcEndpoint
    {
        string ExecuteJsonMethod(string methodName, string callInfo, string args);
    }
}
