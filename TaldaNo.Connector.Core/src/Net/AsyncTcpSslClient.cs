using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace TaldaNo.Connector.Core.Net
{
  /// <summary>
  ///   AsyncTcpSslClient that exposes a high level API for creating a new AsyncTcpSslConnection instance that 
  ///   can be used to speak with a remote server. This class provides varying combinations of ways to initialize
  ///   an AsyncTcpSslConnection instance including callback hooks. Callback delegates may not be set so only set
  ///   the ones needed for your purposes.
  /// </summary>
  public static class AsyncTcpSslClient
  {
    /// <summary>
    ///   Perform a blocking call to connect and create an AsyncTcpSslConnection instance to be used to talk to the remote
    ///   host at the destination address and port. Blocking calls are synchronous, so your call to this method will 
    ///   result in a full network operation being completed before returning.
    /// </summary>
    /// <param name="host">IP address or hostname of the destination host.</param>
    /// <param name="port">UDP/TCP port number to connect to at the destination.</param>
    /// <returns>AsyncTcpSslConnection instance to communicate with over SSL.</returns>
    public static AsyncTcpSslConnection BlockingConnect(string host, int port)
    {
      // The host doubles as the TLS target name, and default certificate validation applies.
      return BlockingConnect(host, port, host, null);
    }

    /// <summary>
    ///   Perform a blocking call to connect and create an AsyncTcpSslConnection instance to be used to talk to the remote
    ///   host at the destination address and port. Blocking calls are synchronous, so your call to this method will 
    ///   result in a full network operation being completed before returning.
    /// </summary>
    /// <param name="host">IP address or hostname of the destination host.</param>
    /// <param name="port">UDP/TCP port number to connect to at the destination.</param>
    /// <param name="targetHostName">Hostname of the destination host machine (typically set to host).</param>
    /// <param name="validateServerAction">Delegate to call to validate the authenticity of the remote endpoint at the destination.</param>
    /// <returns>AsyncTcpSslConnection instance to communicate with over SSL.</returns>
    public static AsyncTcpSslConnection BlockingConnect(string host, int port, string targetHostName, Func<object, X509Certificate, X509Chain, SslPolicyErrors, bool> validateServerAction)
    {
      return BlockingConnect(host, port, targetHostName, validateServerAction, null);
    }

    /// <summary>
    ///   Perform a blocking call to connect and create an AsyncTcpSslConnection instance to be used to talk to the remote
    ///   host at the destination address and port. Blocking calls are synchronous, so your call to this method will 
    ///   result in a full network operation being completed before returning.
    /// </summary>
    /// <param name="host">IP address or hostname of the destination host.</param>
    /// <param name="port">UDP/TCP port number to connect to at the destination.</param>
    /// <param name="targetHostName">Hostname of the destination host machine (typically set to host).</param>
    /// <param name="validateServerAction">Delegate to call to validate the authenticity of the remote endpoint at the destination.</param>
    /// <param name="clientCerts">List of X509Certificates to use for client validation at the destination.</param>
    /// <returns>AsyncTcpSslConnection instance to communicate over with SSL.</returns>
    public static AsyncTcpSslConnection BlockingConnect(string host, int port, string targetHostName, Func<object, X509Certificate, X509Chain, SslPolicyErrors, bool> validateServerAction, List<X509Certificate> clientCerts)
    {
      return BlockingConnect(host, port, targetHostName, validateServerAction, clientCerts, false);
    }

    /// <summary>
    ///   Perform a blocking call to connect and create an AsyncTcpSslConnection instance to be used to talk to the remote
    ///   host at the destination address and port. Blocking calls are synchronous, so your call to this method will 
    ///   result in a full network operation being completed before returning.
    /// </summary>
    /// <param name="host">IP address or hostname of the destination host.</param>
    /// <param name="port">UDP/TCP port number to connect to at the destination.</param>
    /// <param name="targetHostName">Hostname of the destination host machine (typically set to host).</param>
    /// <param name="validateServerAction">Delegate to call to validate the authenticity of the remote endpoint at the destination.</param>
    /// <param name="clientCerts">List of X509Certificates to use for client validation at the destination.</param>
    /// <param name="supressLogging">Indicates whether or not to suppress logging of frequent events.</param>
    /// <returns>AsyncTcpSslConnection instance to communicate over with SSL.</returns>
    public static AsyncTcpSslConnection BlockingConnect(string host, int port, string targetHostName, Func<object, X509Certificate, X509Chain, SslPolicyErrors, bool> validateServerAction, List<X509Certificate> clientCerts, bool supressLogging)
    {
      // Blocks for the TCP connect and the TLS handshake; exceptions from either propagate to the
      // caller.
      TcpClient client = null;

      // if the network proxy is enabled, do the configuration, otherwise connect normally
      if (!NetworkProxy.IsProxyEnabled())
      {
        // NoDelay turns off Nagle's algorithm so small writes go out at once.
        client = new TcpClient { NoDelay = true };
        client.Connect(host, port);
      }
      else
      {
        // With a proxy enabled, the proxy supplies an already connected client.
        client = NetworkProxy.GetTcpClient(host, port);
      }

      // build our conneciton object
      var conn = new AsyncTcpSslConnection(client) { SuppressLogging = supressLogging };
      // A null delegate leaves the connection's own validation in place.
      if (validateServerAction != null)
        conn.RemoteValidationCallback = validateServerAction;

      // perform client validation
      conn.BlockingAuthenticateAsClient(targetHostName, clientCerts);

      // return the connection to the caller
      return conn;
    }
  }
}
