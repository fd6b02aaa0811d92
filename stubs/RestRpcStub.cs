// Stands in for the remote REST RPC endpoint that TaldaNo.Connector.Rpc.RestClientEndpoint posts to
// (a form with the fields method, callInfo and args, answered with the RpcResult JSON), and for the
// remote web application that WcfClient.HttpRpc calls (TcpWcfHost over BasicHttpBinding).
// An HttpListener serves http://127.0.0.1:RESTPORT/rest/ and the WCF host listens at
// http://127.0.0.1:HTTPPORT/wcf (one port cannot carry both under Mono). A REST post is handed to that WCF host, so the call runs
// inside a WCF operation (which RpcContext needs) and is answered by RpcHostEndpointRegistrar.
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Linq;
using TaldaNo.Connector.Rpc;

namespace Security.Stubs
{
    public sealed class RestRpcStub : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly ServiceHost m_wcfHost;
        private readonly ChannelFactory<IWcfRpcChannel> m_relay;

        public string RestUrl { get; }
        public string HttpRpcUrl { get; }
        /// <summary>Answer REST posts with a chunked body instead of a Content-Length.</summary>
        public bool Chunked { get; set; }

        public RestRpcStub(int restPort, int httpPort)
        {
            RestUrl = $"http://127.0.0.1:{restPort}/rest/";
            HttpRpcUrl = $"http://127.0.0.1:{httpPort}/wcf";
            m_wcfHost = new ServiceHost(typeof(TcpWcfHost), new Uri(HttpRpcUrl));
            m_wcfHost.AddServiceEndpoint(typeof(IWcfRpc), new BasicHttpBinding(BasicHttpSecurityMode.None), string.Empty);
            m_wcfHost.Open();
            m_relay = new ChannelFactory<IWcfRpcChannel>(new BasicHttpBinding(BasicHttpSecurityMode.None), HttpRpcUrl);
            m_listener.Prefixes.Add(RestUrl);
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.ASCII))
                {
                    body = reader.ReadToEnd();
                }
                var form = body.Split('&').Select(f => f.Split(new[] { '=' }, 2))
                    .ToDictionary(f => f[0], f => f.Length > 1 ? WebUtility.UrlDecode(f[1]) : null);
                IWcfRpcChannel channel = m_relay.CreateChannel();
                string json = channel.ExecuteJsonMethod(form["method"], form["callInfo"], form["args"]);
                channel.Close();
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                ctx.Response.ContentType = "application/json";
                if (Chunked) ctx.Response.SendChunked = true;
                else ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                ctx.Response.StatusCode = 500;
            }
            ctx.Response.Close();
        }

        public void Dispose()
        {
            m_listener.Close();
            m_relay.Abort();
            m_wcfHost.Close();
        }
    }
}
