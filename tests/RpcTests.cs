/*
 * Tests RPC end to end against one probe controller implementing IRpcProbe. The controller is
 * served over an insecure net.tcp WCF host and through a stub that offers REST and BasicHttp
 * endpoints. The class fixture starts both once and closes them in Dispose, and Call routes an
 * action to the transport named by the test. The tests check value round trips, errors and the
 * anonymous rule, raw REST posts that name the controller, the method-not-found callback, and
 * fire-and-forget timing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Security.Stubs;
using TaldaNo.Connector.Core.Data;
using TaldaNo.Connector.Rpc;
using Xunit;

namespace Security.Tests
{
    public interface IRpcProbe
    {
        int Add(int a, int b);
        string Echo(string s);
        Guid Same(Guid g);
        TimeSpan Twice(TimeSpan t);
        List<string> Split(string s);
        void Fail(string message);
        int Secret();
        void Fire(string marker);
        DataEntity Stamp(DataEntity e);
    }

    public class RpcProbeController : RpcController, IRpcProbe
    {
        /// <summary>
        /// Static, so the test can reach them without the controller instance: Gate holds Fire
        /// back, and Fired signals that Fire has finished.
        /// </summary>
        internal static readonly ManualResetEventSlim Gate = new ManualResetEventSlim(), Fired = new ManualResetEventSlim();
        internal static string FiredMarker;
        /// <summary>
        /// Authorize is empty; Secret has no AllowAnonymous, and the test expects the call to fail
        /// with "No client credentials supplied".
        /// </summary>
        public override void Authorize(RpcContext context) { }
        [RpcCallBehavior(AllowAnonymous = true)] public int Add(int a, int b) => a + b;
        [RpcCallBehavior(AllowAnonymous = true)] public string Echo(string s) => s;
        [RpcCallBehavior(AllowAnonymous = true)] public Guid Same(Guid g) => g;
        [RpcCallBehavior(AllowAnonymous = true)] public TimeSpan Twice(TimeSpan t) => t + t;
        [RpcCallBehavior(AllowAnonymous = true)] public List<string> Split(string s) => new List<string>(s.Split(','));
        [RpcCallBehavior(AllowAnonymous = true)] public void Fail(string message) => throw new InvalidOperationException(message);
        public int Secret() => 42;
        [RpcCallBehavior(AllowAnonymous = true, FireAndForget = true)]
        public void Fire(string marker) { Gate.Wait(5000); FiredMarker = marker; Fired.Set(); }
        /// <summary>
        /// Adds "Seen" as Count plus one, so a Count of 2 comes back with Seen 3.
        /// </summary>
        [RpcCallBehavior(AllowAnonymous = true)] public DataEntity Stamp(DataEntity e) { e.Set("Seen", e.Get<int>("Count") + 1); return e; }
    }

    /// <summary>One insecure net.tcp host and one REST/BasicHttp stub for all RPC tests.</summary>
    public sealed class RpcFixture : IDisposable
    {
        /// <summary>
        /// Each field asks for its own free port, so the net.tcp host and the stub's two endpoints
        /// do not clash.
        /// </summary>
        public readonly string TcpUri = $"net.tcp://127.0.0.1:{CoreNetTests.FreePort()}/rpc";
        public readonly RestRpcStub Stub = new RestRpcStub(CoreNetTests.FreePort(), CoreNetTests.FreePort());
        private readonly ServiceHost m_host;

        public RpcFixture()
        {
            // Opened in the constructor so the host is listening before any test calls it.
            m_host = TcpWcfHost.GetInsecureServiceHost(TcpUri);
            m_host.Open();
        }

        public void Dispose()
        {
            m_host.Close();
            Stub.Dispose();
        }
    }

    public class RpcTests : IClassFixture<RpcFixture>
    {
        private readonly RpcFixture m_f;
        public RpcTests(RpcFixture f) { m_f = f; }

        private void Call(string transport, Action<IRpcProbe> action)
        {
            if (transport == "tcp") WcfClient.InsecureTcpRpc(m_f.TcpUri, action);
            else if (transport == "http") WcfClient.HttpRpc(m_f.Stub.HttpRpcUrl, action);
            else
            {
                // The stub is shared, so the flag is set on every REST call, which also turns it
                // back off for plain "rest".
                m_f.Stub.Chunked = transport == "rest-chunked";
                RestClientEndpoint.ExecuteRestRpc(m_f.Stub.RestUrl, (string)null, action);
            }
        }

        [Theory, InlineData("tcp"), InlineData("http"), InlineData("rest"), InlineData("rest-chunked")]
        public void ValuesCrossEachTransport(string transport)
        {
            var g = Guid.NewGuid();
            var entity = new DataEntity();
            entity.Set("Name", "n");
            entity.Set("Count", 2);
            Call(transport, api =>
            {
                Assert.Equal(5, api.Add(2, 3));
                // A date-shaped string must come back unchanged as a string.
                Assert.Equal("2021-03-04T05:06:07", api.Echo("2021-03-04T05:06:07"));
                Assert.Equal(g, api.Same(g));
                Assert.Equal(TimeSpan.FromMinutes(3), api.Twice(TimeSpan.FromSeconds(90)));
                Assert.Equal(new List<string> { "a", "b" }, api.Split("a,b"));
                DataEntity back = api.Stamp(entity);
                // Property order survives the round trip, with the new property added at the end.
                Assert.Equal(new[] { "Name", "Count", "Seen" }, back.PropertyNames);
                Assert.Equal("n", back.Get<string>("Name"));
                Assert.Equal(3, back.Get<int>("Seen"));
            });
        }

        [Fact]
        public void ErrorsAndAnonymousRuleReachTheCaller()
        {
            Call("tcp", api =>
            {
                Assert.Equal("boom", Assert.ThrowsAny<Exception>(() => api.Fail("boom")).Message);
                Assert.Equal("No client credentials supplied", Assert.ThrowsAny<Exception>(() => api.Secret()).Message);
            });
        }

        [Fact]
        public void ControllerNamedByItsOwnTypeRunsTheNamedMethod()
        {
            // The controller is named by its assembly-qualified type; arguments travel as type
            // names with JSON text, posted as form fields method, callInfo and args.
            string callInfo = JsonConvert.SerializeObject(new RpcInfo { TypeFullName = typeof(RpcProbeController).AssemblyQualifiedName, RpcClientVersion = 2 });
            string args = JsonConvert.SerializeObject(new[] { new JsonArgument { Type = typeof(string).FullName, Json = "\"hi\"" } });
            using (var web = new WebClient())
            {
                byte[] reply = web.UploadValues(m_f.Stub.RestUrl, new NameValueCollection { { "method", "Echo" }, { "callInfo", callInfo }, { "args", args } });
                Assert.Equal("hi", (string)JObject.Parse(Encoding.UTF8.GetString(reply))["Result"]);
            }
        }

        [Fact]
        public void UnknownMethodIsAnsweredByTheNotFoundCallback()
        {
            string callInfo = JsonConvert.SerializeObject(new RpcInfo { TypeFullName = typeof(RpcProbeController).AssemblyQualifiedName, RpcClientVersion = 2 });
            // The callback is static, so it is cleared in finally; returning true makes its result
            // the reply, echoing the method name.
            RpcHostEndpointRegistrar.RemoteMethodNotFoundCallback = (string method, string info, string args, out string result) =>
            {
                result = JsonConvert.SerializeObject(new { Result = method });
                return true;
            };
            try
            {
                using (var web = new WebClient())
                {
                    byte[] reply = web.UploadValues(m_f.Stub.RestUrl, new NameValueCollection { { "method", "Missing" }, { "callInfo", callInfo }, { "args", "[]" } });
                    Assert.Equal("Missing", (string)JObject.Parse(Encoding.UTF8.GetString(reply))["Result"]);
                }
            }
            finally
            {
                RpcHostEndpointRegistrar.RemoteMethodNotFoundCallback = null;
            }
        }

        [Fact]
        public void FireAndForgetReturnsBeforeTheMethodRuns()
        {
            // Call returns while Fire is still blocked on Gate, so Fired is not yet set until the
            // gate is released.
            Call("tcp", api => api.Fire("fired"));
            Assert.False(RpcProbeController.Fired.IsSet);
            RpcProbeController.Gate.Set();
            Assert.True(RpcProbeController.Fired.Wait(5000));
            Assert.Equal("fired", RpcProbeController.FiredMarker);
        }

        [Fact]
        public void SspiHostCarriesItsEndpoint()
        {
            // The host is never opened; only its endpoint description is checked.
            Assert.Single(TcpWcfHost.GetSSPIServiceHost("net.tcp://127.0.0.1:1/rpc").Description.Endpoints);
        }
    }
}
