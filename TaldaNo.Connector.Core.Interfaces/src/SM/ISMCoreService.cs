/*
 * Declares service bus data retrieval, hello and goodbye calls, and a ping-if-not-online check.
 */
using TaldaNo.Connector.Core.Data;

namespace TaldaNo.Connector.Core.Interfaces.SM
{
    public interface ISMCoreService
    {
        ServiceBusData GetServiceBusData();

        void ProxyGoodbye();
        void ProxyHello(ProxyHelloArgument helloArg);

        PingResult PingProxyIfNotOnline();
    }
}
