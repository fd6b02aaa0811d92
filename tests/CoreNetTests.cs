/*
 * Integration tests for the core networking code, run against real local processes and sockets.
 * The TLS test makes a throwaway certificate with the openssl tool, runs an echo server on a free
 * loopback port, and checks the client count as clients connect, fail validation or are turned
 * away. The proxy test runs tinyproxy with basic auth and tunnels bytes to a local listener. The
 * pool test turns on the process-wide UseCustomThreadPool flag and resets it in finally. The
 * helpers pick free ports, poll for asynchronous state and run external tools to completion.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using TaldaNo.Connector.Core;
using TaldaNo.Connector.Core.Net;
using Xunit;

namespace Security.Tests
{
    public class CoreNetTests
    {
        /// <summary>
        /// Binding to port 0 makes the OS pick a free port. The listener is stopped straight away
        /// so the caller can bind that port itself.
        /// </summary>
        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Polls every 20 ms for up to 5 s, then asserts once more so a timeout fails the test
        /// instead of passing silently.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var sw = Stopwatch.StartNew();
            while (!condition() && sw.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            Assert.True(condition());
        }

        /// <summary>
        /// Output and error are read asynchronously with empty handlers, which keeps the redirected
        /// pipes drained. When wait is true, the process must exit within 30 s with code 0.
        /// </summary>
        private static Process Start(string file, string args, bool wait = true)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            if (wait)
            {
                Assert.True(p.WaitForExit(30000));
                Assert.Equal(0, p.ExitCode);
            }
            return p;
        }

        /// <summary>
        /// Reads up to 256 bytes and writes back exactly the n received. It arms the next read only
        /// after that write succeeds, so one buffer is never read and written at once. A read of
        /// zero or an error disconnects.
        /// </summary>
        private static void Echo(AsyncTcpSslConnection conn)
        {
            var buffer = new byte[256];
            conn.BeginRead(buffer, 0, buffer.Length, (n, ex) =>
            {
                if (n <= 0 || ex != null)
                    conn.Disconnect();
                else
                    conn.BeginWrite(buffer, 0, n, e => { if (e == null) Echo(conn); });
            });
        }

        [Fact]
        public void TlsServerEchoesAndCountsClients()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A self-signed certificate whose CN matches the "localhost" target host used by the
            // clients below.
            Start("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout {dir}/k.pem -out {dir}/c.pem -days 1 -subj /CN=localhost");
            // The PBE and MAC options select the SHA1 and 3DES PKCS#12 algorithms explicitly.
            Start("openssl", $"pkcs12 -export -out {dir}/c.pfx -inkey {dir}/k.pem -in {dir}/c.pem -passout pass:pw -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            var cert = new X509Certificate2(Path.Combine(dir, "c.pfx"), "pw");
            // The certificate is already loaded into memory, so the files can go.
            Directory.Delete(dir, true);

            int port = FreePort();
            var server = new AsyncTcpSslServer(new IPEndPoint(IPAddress.Loopback, port), Echo, cert);
            server.Start();
            try
            {
                // Validation accepts only a certificate whose hash equals the test certificate's.
                var client = AsyncTcpSslClient.BlockingConnect("127.0.0.1", port, "localhost", (s, c, ch, e) => c.GetCertHashString() == cert.GetCertHashString());
                byte[] sent = Encoding.ASCII.GetBytes("hello over tls"), received = new byte[sent.Length];
                client.SslStream.Write(sent, 0, sent.Length);
                // Read may return fewer bytes than asked for, so the loop runs until all bytes
                // have arrived.
                for (int read = 0; read < received.Length;)
                    read += client.SslStream.Read(received, read, received.Length - read);
                Assert.Equal(sent, received);
                Assert.Equal(1, server.ClientCount);

                client.Disconnect();
                // The server notices the disconnect asynchronously, so the count is polled rather
                // than checked once.
                WaitFor(() => server.ClientCount == 0);

                // A client that refuses the server's certificate is counted on accept and dropped again.
                Assert.ThrowsAny<Exception>(() => AsyncTcpSslClient.BlockingConnect("127.0.0.1", port, "localhost", (s, c, ch, e) => false));
                WaitFor(() => server.ClientCount == 0);
            }
            finally
            {
                server.Stop();
            }

            // A new-connection callback that turns each client away brings the count back to 0, not below.
            port = FreePort();
            // This callback disconnects every client as soon as it is accepted.
            server = new AsyncTcpSslServer(new IPEndPoint(IPAddress.Loopback, port), c => c.Disconnect(), cert);
            server.Start();
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    var client = AsyncTcpSslClient.BlockingConnect("127.0.0.1", port, "localhost", (s, c, ch, e) => true);
                    // A closed connection shows up either as a zero-byte read or as an
                    // IOException; both are accepted.
                    try { Assert.Equal(0, client.SslStream.Read(new byte[1], 0, 1)); } catch (IOException) { }
                }
                // Gives the server time to finish its disconnect bookkeeping before the count is
                // checked.
                Thread.Sleep(300);
                Assert.Equal(0, server.ClientCount);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void CustomPoolsRunItemsOnTheirOwnThreads()
        {
            // A named pool with one thread. A second pool with the same name is refused with
            // ApplicationException.
            var pool = CustomThreadPool.CreateCustomThreadPool("CoreNetTestsPool", 1);
            Assert.Throws<ApplicationException>(() => CustomThreadPool.CreateCustomThreadPool("CoreNetTestsPool", 1));
            var names = new ConcurrentBag<string>();
            using (var done = new CountdownEvent(10))
            {
                for (int i = 0; i < 10; i++)
                    pool.QueueUserWorkItem(() => { names.Add(Thread.CurrentThread.Name); done.Signal(); });
                Assert.True(done.Wait(5000));
            }
            Assert.All(names, n => Assert.StartsWith("CoreNetTestsPool #", n));

            // Fire-and-forget work goes to the default custom pool once it is in use.
            if (CustomThreadPool.GetCustomThreadPool(CustomThreadPool.DEFAULT_CUSTOM_THREADPOOL_NAME) == null)
                CustomThreadPool.CreateDefaultCustomThreadPool(1);
            // A process-wide flag, reset in finally so other tests get the usual pool again.
            CustomThreadPool.UseCustomThreadPool = true;
            try
            {
                string name = null;
                using (var done = new ManualResetEventSlim())
                {
                    // Threading.QueueUserWorkItem routes to the default custom pool while the flag
                    // is set, which the thread name proves.
                    TaldaNo.Connector.Core.Threading.QueueUserWorkItem(x => { name = Thread.CurrentThread.Name; done.Set(); });
                    Assert.True(done.Wait(5000));
                }
                Assert.StartsWith(CustomThreadPool.DEFAULT_CUSTOM_THREADPOOL_NAME, name);
            }
            finally
            {
                CustomThreadPool.UseCustomThreadPool = false;
            }
        }

        [Fact]
        public void ProxyTunnelWithBasicAuth()
        {
            int proxyPort = FreePort();
            string conf = Path.GetTempFileName();
            // tinyproxy listens on loopback at the free port and accepts only basic auth with user
            // and secret.
            File.WriteAllText(conf, $"Port {proxyPort}\nListen 127.0.0.1\nTimeout 10\nMaxClients 10\nAllow 127.0.0.1\nBasicAuth user secret\n");
            // Not waited on, since -d keeps tinyproxy in the foreground until it is killed.
            var proxy = Start("tinyproxy", $"-d -c {conf}", false);
            var target = new TcpListener(IPAddress.Loopback, 0);
            target.Start();
            try
            {
                int port = ((IPEndPoint)target.LocalEndpoint).Port;
                // Waits until the proxy accepts TCP connections before tunnelling through it.
                WaitFor(() => { try { new TcpClient("127.0.0.1", proxyPort).Close(); return true; } catch (SocketException) { return false; } });

                // RFC2817 mode opens the tunnel with an HTTP CONNECT to the proxy, aimed at the
                // local listener's port.
                using (var tunnel = NetworkProxy.GetTcpClient(NetworkProxy.ProxyMode.RFC2817, "127.0.0.1", port, "127.0.0.1", proxyPort, false, "user", "secret"))
                {
                    // The proxy connects to the target before it answers 200.
                    Assert.True(target.Pending());
                    using (var accepted = target.AcceptTcpClient())
                    {
                        // Bytes written into the tunnel must arrive unchanged at the connection
                        // the target accepted.
                        tunnel.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
                        var got = new byte[3];
                        for (int read = 0; read < 3;)
                            read += accepted.GetStream().Read(got, read, 3 - read);
                        Assert.Equal(new byte[] { 1, 2, 3 }, got);
                    }
                }

                // Assert.Throws matches the exact type, so a wrong password must raise a plain
                // Exception with this message, not a subclass.
                var refused = Assert.Throws<Exception>(() => NetworkProxy.GetTcpClient(NetworkProxy.ProxyMode.RFC2817, "127.0.0.1", port, "127.0.0.1", proxyPort, false, "user", "wrong"));
                Assert.Equal("Unable to connect through proxy", refused.Message);
            }
            finally
            {
                // Runs whether the test passes or fails, so the listener, the proxy process and
                // the config file are cleaned up either way.
                target.Stop();
                proxy.Kill();
                proxy.WaitForExit(5000);
                File.Delete(conf);
            }
        }

        [Theory]
        [InlineData("10.1.2.3", true, true, false)]
        [InlineData("172.16.0.1", true, true, false)]
        [InlineData("172.32.0.1", false, true, false)]
        [InlineData("192.168.1.1", true, true, false)]
        [InlineData("192.169.1.1", false, true, false)]
        [InlineData("127.0.0.1", true, true, false)]
        [InlineData("127.0.0.2", false, true, false)]
        [InlineData("localhost", true, false, false)]
        [InlineData("fe80::1", true, false, true)]
        [InlineData("fec0::1", true, false, true)]
        [InlineData("2001:db8::1", false, false, true)]
        [InlineData("no address", false, false, false)]
        public void IpAddressChecks(string address, bool isPrivate, bool isV4, bool isV6)
        {
            Assert.Equal(isPrivate, IPAddressHelper.IsPrivateIP(address));
            Assert.Equal(isV4, IPAddressHelper.IsIpv4Address(address));
            Assert.Equal(isV6, IPAddressHelper.IsIpv6Address(address));
        }
    }
}
