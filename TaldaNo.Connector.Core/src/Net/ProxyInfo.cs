/*
 * Opens a TcpClient to a target host by tunnelling through an HTTP proxy with the CONNECT method;
 * only the RFC2817 mode is handled, and the other modes raise NotSupportedException. GetTcpClient
 * connects to the proxy, ConnectThroughProxy dispatches by mode, and ConnectRfc2817 sends an
 * unauthenticated CONNECT. A 200 returns the socket; a 407 picks a scheme that is both offered in
 * Proxy-Authenticate and enabled in settings, then reconnects and retries with credentials. Basic
 * and Digest send one token, while Negotiate, Kerberos and NTLM loop over 407 challenges. Every
 * request goes through SendRfc2817Request, which writes the headers and reads back only the
 * response header block.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text;
using System.Collections.Generic;
using System.Security.Principal;
using TaldaNo.Connector.Core.WindowsApi;

namespace TaldaNo.Connector.Core.Net
{
    public static class NetworkProxy
    {
        /// <summary>
        /// Shared by every method in the class; it is created once in the static constructor.
        /// </summary>
        private static ILogger s_logger;

        static NetworkProxy()
        {
            s_logger = CoreLogger.GetLogger("NetworkProxy");
        }

        public enum AuthMode
        {
            None   = 0,
            Basic  = 1,
            NTLM   = 2,
            Negotiate = 3,
        }

        /// <summary>
        /// GetTcpClient accepts only RFC2817, which is an HTTP CONNECT tunnel; SOCKS4 and SOCKS5
        /// are rejected.
        /// </summary>
        public enum ProxyMode
        {
            None    = 0,
            SOCKS4  = 1,
            SOCKS5  = 2,
            RFC2817 = 3
        }

        public class ProxyInfo
        {
            public string Host;
            public int Port;
            public ProxyMode Mode;
            public bool UseDefaultCredentials;
            public string Username;
            public string Password;
        }

        /// <summary>
        /// Holds information about a connection for a proxy we are
        /// negotiating with
        /// </summary>
        private class ProxyAttemptInfo
        {
            public ProxyInfo ProxyData;
            public string TargetHost;
            public int    TargetPort;
            /// <summary>
            /// Replaced each time a handler reconnects, so it always points at the most recent
            /// socket to the proxy.
            /// </summary>
            public TcpClient Client;
        }

        /// <summary>
        /// Process-wide setting: null means no default proxy, which IsProxyEnabled reports and
        /// GetTcpClient(host, port) enforces.
        /// </summary>
        public static ProxyInfo DefaultProxy
        {
            get;
            set;
        }

        private static TcpClient ConnectRfc2817(ProxyAttemptInfo attemptInfo)
        {
            // establish real connection to proxy
            //  send CONNECT hostname:port command and content
            string headerString = SendRfc2817Request(attemptInfo.Client.GetStream(), null, (byte[])null, attemptInfo.TargetHost, attemptInfo.TargetPort);
            // The match works on the raw header block, for example "HTTP/1.0 200 Connection
            // established". Only headers were read, so any tunnel data stays in the stream for the
            // caller.
            if (Regex.IsMatch(headerString, "HTTP.* 200"))
            {
                s_logger.DebugFormat("200 response received, tunnel available");
                return attemptInfo.Client;
            }
            // Any status other than 200 or 407 ends the attempt here.
            if (!Regex.IsMatch(headerString, "HTTP.* 407"))
            {   // is there a 407 in there?
                throw new Exception("Unable to connect through proxy");
            }

            // Server requires authentication
            //  discard CONNECT channel, we're gonna re-shake
            s_logger.DebugFormat("Proxy requires auth");
            // Each auth handler opens a fresh connection to the proxy, so the unauthenticated
            // socket is closed rather than reused.
            attemptInfo.Client.Close();

            // find the auth method for negotiation
            bool supportNegotiate = CoreSettingsManager.GetSetting("Mag.Core.NetworkProxy.AuthMethod.Negotiate", true);
            bool supportKerberos = CoreSettingsManager.GetSetting("Mag.Core.NetworkProxy.AuthMethod.Kerberos", true);
            bool supportNtlm = CoreSettingsManager.GetSetting("Mag.Core.NetworkProxy.AuthMethod.NTLM", true);
            bool supportDigest = CoreSettingsManager.GetSetting("Mag.Core.NetworkProxy.AuthMethod.Digest", true);
            bool supportBasic = CoreSettingsManager.GetSetting("Mag.Core.NetworkProxy.AuthMethod.Basic", true);

            s_logger.DebugFormat("We support the following auth methods => Negotiate: {0} Kerberos: {1} NTLM: {2} Digest: {3} Basic: {4}",
                supportNegotiate, supportKerberos, supportNtlm, supportDigest, supportBasic);

            if (supportNegotiate && Regex.IsMatch(headerString, @"Proxy-Authenticate: Negotiate"))
            {
                s_logger.DebugFormat("Selected Negotiate auth, re-connecting");
                return ConnectRfc2817_Negotiate(attemptInfo);
            }

            if (supportKerberos && Regex.IsMatch(headerString, @"Proxy-Authenticate: Kerberos"))
            {
                s_logger.DebugFormat("Selected Kerberos auth, re-connecting");
                return ConnectRfc2817_Kerberos(attemptInfo);
            }

            if (supportNtlm && Regex.IsMatch(headerString, @"Proxy-Authenticate: NTLM"))
            {
                s_logger.DebugFormat("Selected NTLM auth, re-connecting");
                return ConnectRfc2817_NTLM(attemptInfo);
            }

            if (supportDigest && Regex.IsMatch(headerString, @"Proxy-Authenticate: Digest"))
            {
                s_logger.DebugFormat("Select Digest auth, re-connecting");
                // Digest needs the proxy's challenge (realm, nonce and so on), so the original
                // response header is passed on.
                return ConnectRfc2817_Digest(attemptInfo, headerString);
            }

            if (supportBasic && Regex.IsMatch(headerString, @"Proxy-Authenticate: Basic"))
            {
                s_logger.DebugFormat("Selected Basic auth, re-connecting");
                return ConnectRfc2817_Basic(attemptInfo);
            }

            // Reached when the proxy offers only schemes that are disabled or not recognised.
            s_logger.WarnFormat("No match for any proxy authentication methods, header = {0}", headerString);
            throw new Exception("None of proxy's authentication methods are supported");
        }

        /// <summary>
        /// Connects to the proxy server using Basic authentication
        /// </summary>
        private static TcpClient ConnectRfc2817_Basic(ProxyAttemptInfo attemptInfo)
        {
            s_logger.DebugFormat("Connecting again for basic auth");
            // NoDelay turns off Nagle buffering, so the small CONNECT request is sent at once.
            attemptInfo.Client = new TcpClient() { NoDelay = true };
            attemptInfo.Client.Connect(attemptInfo.ProxyData.Host, attemptInfo.ProxyData.Port);
            // A null username or password becomes empty; for example, user "bob" with a null
            // password gives "bob:", which the byte[] overload base64-encodes to "Ym9iOg==".
            string header = SendRfc2817Request(attemptInfo.Client.GetStream(), "Basic",
                Encoding.ASCII.GetBytes(string.Format("{0}:{1}",
                (attemptInfo.ProxyData.Username ?? ""),
                (attemptInfo.ProxyData.Password ?? ""))),
                attemptInfo.TargetHost, attemptInfo.TargetPort);

            if (Regex.IsMatch(header, "HTTP.* 200"))
            {
                s_logger.DebugFormat("200 response received, tunnel available");
                return attemptInfo.Client;
            }
            
            // Basic is a single attempt, so a second 407 fails here.
            throw new Exception("Unable to connect through proxy");
        }

        private static TcpClient ConnectRfc2817_Digest(ProxyAttemptInfo attemptInfo, string proxyResponseHeader)
        {
            const string AUTH_PACKAGE = "WDigest";
            DateTime expiry;

            s_logger.DebugFormat("Acquiring credentials for {0} auth", AUTH_PACKAGE);

            // Group 1 takes everything after "Digest " up to the CR, and group 2 takes the realm.
            // For example, Digest realm="corp", nonce="n1" gives group 1 realm="corp", nonce="n1"
            // and group 2 corp. The line must contain realm="..." and end in CRLF.
            Match m = Regex.Match(proxyResponseHeader, @"Proxy-Authenticate: Digest ([^\r]*realm=""([^""]+)""[^\r]*)\r\n");
            if (!m.Success)
            {
                throw new Exception("Unexpected Proxy-Authenticate response for Digest");
            }

            string digestString = m.Groups[1].Value;
            // "CORP\bob" gives domain CORP and user bob; "bob" gives user bob and uses the realm
            // as the domain. A name with two or more backslashes is kept whole, and the realm is
            // used as the domain.
            string[] usernameSplit = (attemptInfo.ProxyData.Username ?? "").Split('\\');
            string username = usernameSplit.Length == 2 ? usernameSplit[1] : attemptInfo.ProxyData.Username;
            string domain = usernameSplit.Length == 2 ? usernameSplit[0] : m.Groups[2].Value;
            Interop.SafeCredentialHandle creds = null;

            // grab credentials for security negotiation
            if (attemptInfo.ProxyData.UseDefaultCredentials)
            {
                // use default credentials here
                if (!WindowsApi.Interop.AcquireClientCredentialsHandle(AUTH_PACKAGE, out creds, out expiry))
                    throw new Exception("Unable to acquire credentials for handshake");
            }
            else
            {
                if (!WindowsApi.Interop.AcquireClientCredentialsHandle(AUTH_PACKAGE,
                    null, username, attemptInfo.ProxyData.Password, domain, out creds, out expiry))
                    throw new Exception("Unable to acquire credentials for handshake");
            }

            // build token from the server's digest challenge
            byte[] digestBlob = System.Text.Encoding.ASCII.GetBytes(digestString);
            byte[] token = null;
            DateTime expires = DateTime.MinValue;

            s_logger.DebugFormat("Initializing security context for {0} auth", AUTH_PACKAGE);

            // Unlike the SSPI path, the target name passed here is the tunnel target host:port,
            // not the proxy's SPN.
            string myTarget = string.Format(@"{0}:{1}", attemptInfo.TargetHost, attemptInfo.TargetPort);

            // The context handle is disposed when the using block exits, after the single Digest
            // round has been sent.
            using (Interop.SafeContextHandle SecurityContext = Interop.InitializeClientSecurityContextDigest(
                AUTH_PACKAGE, myTarget, creds, digestBlob, out token, out expires))
            {

                // send credentials
                //   create byte array to represent the data
                //   reconnect to the proxy

                s_logger.DebugFormat("Reconnecting to proxy at {0}:{1}", attemptInfo.ProxyData.Host, attemptInfo.ProxyData.Port);

                attemptInfo.Client = new TcpClient() { NoDelay = true };
                attemptInfo.Client.Connect(attemptInfo.ProxyData.Host, attemptInfo.ProxyData.Port);
                NetworkStream nstream = attemptInfo.Client.GetStream();

                s_logger.DebugFormat("Sending initial protocol buffer ({0} bytes)", (token == null ? 0 : token.Length));

                // The token is sent as text decoded from UTF-8, not base64, through the string
                // overload of SendRfc2817Request.
                string responseHeaders = SendRfc2817Request(nstream, "Digest", System.Text.Encoding.UTF8.GetString(token), attemptInfo.TargetHost, attemptInfo.TargetPort);
                if (Regex.IsMatch(responseHeaders, "HTTP.* 200"))
                {
                    s_logger.DebugFormat("200 response received, tunnel available");
                    return attemptInfo.Client;
                }
            }

            // Reached on any non-200 reply to the single Digest attempt.
            s_logger.DebugFormat("Digest failure. Unable to connect through proxy");
            throw new Exception("Unable to connect through proxy");
        }

        private static TcpClient ConnectRfc2817_Kerberos(ProxyAttemptInfo attemptInfo)
        {
            return ConnectRfc2817_SSPI("Kerberos", attemptInfo);
        }
        private static TcpClient ConnectRfc2817_Negotiate(ProxyAttemptInfo attemptInfo)
        {
            return ConnectRfc2817_SSPI("Negotiate", attemptInfo);
        }
        private static TcpClient ConnectRfc2817_NTLM(ProxyAttemptInfo attemptInfo)
        {
            return ConnectRfc2817_SSPI("NTLM", attemptInfo);
        }
        private static TcpClient ConnectRfc2817_SSPI(string package, ProxyAttemptInfo attemptInfo)
        {
            // Set from the negation of StepClientSecurityContext's result, which the log reports
            // as "continue needed"; it stops the loop once the client side reports no further
            // step.
            bool handshakeComplete = false;
            TcpClient ret;

            s_logger.DebugFormat("Acquiring credentials for {0} auth", package);

            // grab credentials for NTLM negotiation
            // most of this is necessary because of the double-hop problem
            //   we can't just use DefaultCredentials
            DateTime expiry;
            Interop.SafeCredentialHandle creds = null;
            if (!attemptInfo.ProxyData.UseDefaultCredentials)
            {
                // A null Username on this path throws NullReferenceException at the Split, whereas
                // the Digest path substitutes an empty string.
                string[] usernameSplit = attemptInfo.ProxyData.Username.Split('\\');
                string username = usernameSplit.Length == 2 ? usernameSplit[1] : attemptInfo.ProxyData.Username;
                // With no backslash the domain is null rather than a realm, because Negotiate,
                // Kerberos and NTLM get no realm from the proxy.
                string domain = usernameSplit.Length == 2 ? usernameSplit[0] : null;

                if (!WindowsApi.Interop.AcquireClientCredentialsHandle(
                    package, username, attemptInfo.ProxyData.Password, domain, out creds, out expiry))
                    throw new Exception(string.Format("Unable to acquire credentials for handshake"));
            }
            else
            {
                // use current process' credentials to log into the proxy
                if (!WindowsApi.Interop.AcquireClientCredentialsHandle(package, out creds, out expiry))
                    throw new Exception(string.Format("Unable to acquire credentials for handshake"));

            }

            // build token
            // String target part is
            //   for proxy server- "HTTP/proxyServerHost"
            byte[] token = null;
            DateTime expires = DateTime.MinValue;

            // The SPN names the proxy, not the target; for example, proxy host "proxy.corp" gives
            // "HTTP/proxy.corp".
            string spn = string.Format(@"HTTP/{0}", attemptInfo.ProxyData.Host);

            s_logger.DebugFormat("Initializing security context for {0} auth", package);

            // The context created here carries handshake state into every
            // StepClientSecurityContext call, so it must stay alive for the whole loop.
            using (Interop.SafeContextHandle SecurityContext = Interop.InitializeClientSecurityContext(
                package, spn, creds, out token, out expires))
            {

                // send credentials
                //   create byte array to represent the data
                //   reconnect to the proxy

                s_logger.DebugFormat("Reconnecting to proxy at {0}:{1}", attemptInfo.ProxyData.Host, attemptInfo.ProxyData.Port);

                // All later rounds of the loop write to this same stream, because a challenge from
                // the proxy answers the token sent on this connection.
                attemptInfo.Client = new TcpClient() { NoDelay = true };
                attemptInfo.Client.Connect(attemptInfo.ProxyData.Host, attemptInfo.ProxyData.Port);
                NetworkStream nstream = attemptInfo.Client.GetStream();

                s_logger.DebugFormat("Sending initial protocol buffer ({0} bytes)", (token == null ? 0 : token.Length));

                // expect this to throw a 407 with a server response in the Proxy-Authenticate header
                #region 407
                string responseHeaders = SendRfc2817Request(nstream, package, token, attemptInfo.TargetHost, attemptInfo.TargetPort);
                // A 200 on the first token is possible when one token suffices, so the loop is
                // skipped.
                if (Regex.IsMatch(responseHeaders, "HTTP.* 200"))
                {
                    s_logger.DebugFormat("200 response received, tunnel available");
                    ret = attemptInfo.Client;
                }
                else
                {
                    // expect to see 407 here
                    while (Regex.IsMatch(responseHeaders, "HTTP.* 407") && !handshakeComplete)
                    {
                        s_logger.DebugFormat("407 received, continuing with server buffer");

                        // snag the auth header and throw the rest away
                        byte[] serverAuthBuffer = GetServerAuthorizationMessage(responseHeaders, package);
                        token = null;

                        s_logger.DebugFormat("Processing server buffer ({0} bytes)", (serverAuthBuffer == null ? 0 : serverAuthBuffer.Length));

                        // do something with the server buffer
                        handshakeComplete = !WindowsApi.Interop.StepClientSecurityContext(package,
                            SecurityContext, serverAuthBuffer,
                            attemptInfo.ProxyData.Host, creds, out token, out expires);

                        s_logger.DebugFormat("Sending response buffer ({0} bytes) - continue needed: {1}", (token == null ? 0 : token.Length), !handshakeComplete);

                        // The response token is base64-encoded by the byte[] overload and sent on
                        // the same connection.
                        responseHeaders = SendRfc2817Request(nstream, package,
                            token, attemptInfo.TargetHost, attemptInfo.TargetPort);

                        if (Regex.IsMatch(responseHeaders, "HTTP.* 200"))
                        {
                            s_logger.DebugFormat("200 response received, tunnel available");
                            ret = attemptInfo.Client;
                            return ret;
                        }
                    }

                    // fudge, we should never get here without a 200 response
                    s_logger.DebugFormat("Falling out of negotiation loop, unable to connect through proxy");
                    // Reached when the status is neither 200 nor 407, or when the client side has
                    // finished but the proxy still answers 407.
                    throw new Exception("Unable to connect through proxy");
                }
                #endregion 407
            }
            // Reached only when the first token already produced a 200.
            return ret;
        }

        private static TcpClient ConnectThroughProxy(ProxyAttemptInfo attemptInfo)
        {
            // GetTcpClient rejects non-RFC2817 modes before connecting, so the default branch runs
            // only if that check is bypassed; it closes the proxy socket opened earlier before
            // throwing.
            switch (attemptInfo.ProxyData.Mode)
            {
                case ProxyMode.RFC2817:
                    return ConnectRfc2817(attemptInfo);
                default:
                    attemptInfo.Client.Close();
                    throw new NotSupportedException(string.Format("Proxy mode {0} is not yet supported", attemptInfo.ProxyData.Mode));
            }
        }
        
        /// <summary>
        /// Scans the header lines for the first one that starts with "Proxy-Authenticate:
        /// &lt;package&gt;" and has more after it, then takes the text after the package name and
        /// one space. For example, "Proxy-Authenticate: NTLM &lt;base64&gt;" yields &lt;base64&gt;.
        /// A bare "Proxy-Authenticate: NTLM" line is skipped by the length check.
        /// </summary>
        private static byte[] GetServerAuthorizationMessage(string headers, string package)
        {
            string byteString = null;

            string proxyResponse = string.Format(@"Proxy-Authenticate: {0}", package);

            using (StringReader sr = new StringReader(headers))
            {
                string line = sr.ReadLine();
                while (line != null && byteString == null)
                {
                    if (line.StartsWith(proxyResponse) && line.Length > proxyResponse.Length)
                        byteString = line.Substring(line.IndexOf(package) + package.Length + 1);
                    line = sr.ReadLine();
                }
            }

            if (byteString == null)
            {
                s_logger.WarnFormat("Expected a handshake from server but got none");
                throw new Exception("Expected a handshake from server but got none");
            }

            // Convert.FromBase64String throws FormatException if the proxy's value is not valid
            // base64.
            return Convert.FromBase64String(byteString);
        }

        /// <summary>
        /// Packs the loose arguments into a ProxyInfo and defers to the ProxyInfo overload.
        /// </summary>
        public static TcpClient GetTcpClient(ProxyMode mode, string targetHost, int targetPort,
            string proxyHost, int proxyPort, bool defaultCreds, string username, string password)
        {
            return GetTcpClient(new ProxyInfo()
            {
                Host = proxyHost,
                Port = proxyPort,
                Mode = mode,
                UseDefaultCredentials = defaultCreds,
                Username = username,
                Password = password
            }, targetHost, targetPort);
        }

        /// <summary>
        /// Uses DefaultProxy and fails fast when it has not been set.
        /// </summary>
        public static TcpClient GetTcpClient(string targetHost, int targetPort)
        {
            if (!IsProxyEnabled())
            {
                throw new InvalidOperationException("Default Proxy is not enabled");
            }

            return GetTcpClient(DefaultProxy, targetHost, targetPort);
        }

        /// <summary>
        /// The caller owns the returned client, which is already tunnelled so that reads and writes
        /// reach the target. Connection failures from Connect propagate unchanged.
        /// </summary>
        public static TcpClient GetTcpClient(ProxyInfo info, string targetHost, int targetPort)
        {
            if (info.Mode != ProxyMode.RFC2817)
            {
                throw new NotSupportedException(string.Format("Proxy mode {0} is not yet supported", info.Mode));
            }

            s_logger.DebugFormat("Connectiong to {0}:{1} through proxy using mode {2} at {3}:{4}",
                targetHost, targetPort, info.Mode, info.Host, info.Port);

            ProxyAttemptInfo attemptInfo = new ProxyAttemptInfo();
            attemptInfo.ProxyData = info;
            attemptInfo.TargetHost = targetHost;
            attemptInfo.TargetPort = targetPort;
            attemptInfo.Client = new TcpClient { NoDelay = true };
            // This first connection carries the unauthenticated CONNECT; auth handlers may replace
            // it.
            attemptInfo.Client.Connect(info.Host, info.Port);
            return ConnectThroughProxy(attemptInfo);
        }

        public static bool IsProxyEnabled()
        {
            return DefaultProxy != null;
        }

        // returns only headers, leaves data in stream, leaves steam open
        private static string ReadHeaders(NetworkStream stream)
        {
            List<byte> read = new List<byte>();
            int x = 0;

            // Defaults to 8192 bytes. The terminator check runs before the limit check, so a
            // header block ending exactly at the limit is still accepted.
            int maxReadLength = CoreSettingsManager.GetSetting("NetworkProxy.MaxReadLengthForHeaders", 8192); // no header should be 8k

            do
            {
                x = stream.ReadByte();

                if (x != -1)
                    read.Add((byte)x);

                // look at the last four bytes to determine whether we've read the headers already
                if (read.Count >= 4)
                {
                    int c = read.Count - 1;
                    // The bytes 13, 10, 13, 10 are CR LF CR LF, the blank line that ends an HTTP
                    // header block.
                    if (read[c] == 10 && read[c - 1] == 13 && read[c - 2] == 10 && read[c - 3] == 13)
                        break;
                }

                if (read.Count >= maxReadLength)
                {
                    throw new Exception(string.Format("Unable to CONNECT through proxy, more than {0} bytes of data read with no header end.", maxReadLength));
                }

            } while (x != -1);

            // Only a completely empty read throws; if the stream closes mid-header, the partial
            // text is returned, and callers then fail to find 200.
            if (read.Count <= 0)
            {
                throw new Exception(string.Format("Unable to read response headers, {0} bytes read without header end.", read.Count));
            }

            byte[] headerBytes = read.ToArray();
            // Encoding.ASCII turns any non-ASCII byte into '?', which does not affect the status
            // and header patterns matched later.
            string headers = Encoding.ASCII.GetString(headerBytes);

            // The setting is read on every call, so tracing can be switched at runtime.
            bool traceTraffic = CoreSettingsManager.GetSetting("Mag.Core.NetworkProxy.TraceTraffic", false);
            if (traceTraffic)
            {
                s_logger.DebugFormat("Response: {0}", headers);
            }

            return headers;
        }

        private static string SendRfc2817Request(NetworkStream stream,
            string authorizationPackage, string authorizationData, string host, int port)
        {
            StringBuilder requestHeaders = new StringBuilder();

            // Uses HTTP/1.0 with host:port as the request target, for example "CONNECT host:443
            // HTTP/1.0".
            requestHeaders.AppendFormat("CONNECT {0}:{1} HTTP/1.0\r\n", host, port);
            // A null package omits the header, which gives the first unauthenticated attempt; a
            // null data value still sends the header with an empty credential.
            if (authorizationPackage != null)
            {
                requestHeaders.AppendFormat("Proxy-Authorization: {0} {1}\r\n", authorizationPackage,
                    (authorizationData ?? ""));
            }
            requestHeaders.Append("Proxy-Connection: Keep-Alive\r\n");
            // The blank line ends the request headers; the proxy does not answer until it arrives.
            requestHeaders.AppendFormat("\r\n");

            string requestString = requestHeaders.ToString();
            bool traceTraffic = CoreSettingsManager.GetSetting("Mag.Core.NetworkProxy.TraceTraffic", false);
            if (traceTraffic)
            {
                // Masks everything after the scheme, so "Proxy-Authorization: Basic Ym9iOg==" is
                // logged as "Proxy-Authorization: Basic ***".
                s_logger.DebugFormat("Sending: {0}", Regex.Replace(requestString, @"(Proxy-Authorization: \S+ )[^\r\n]*", "$1***"));
            }

            byte[] requestBytes = Encoding.ASCII.GetBytes(requestHeaders.ToString());
            stream.Write(requestBytes, 0, requestBytes.Length);
            return ReadHeaders(stream);
        }

        private static string SendRfc2817Request(NetworkStream stream,
            string authorizationPackage, byte[] authorizationData, string host, int port)
        {
            // A null token becomes an empty string, which gives "Proxy-Authorization: <package> "
            // when a package is given; ConnectRfc2817 passes a null package, so no header is sent
            // at all.
            return SendRfc2817Request(stream, authorizationPackage, (authorizationData == null ? "" : Convert.ToBase64String(authorizationData)), host, port);
        }
    }
}
