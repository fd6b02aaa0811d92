using System;
using System.IO;
using System.Net.Sockets;
using System.Timers;

namespace TaldaNo.Connector.Core.Net
{
  /// <summary>
  ///   Represents an encapsulation of a client's connection over TCP to an AsyncServer.
  /// </summary>
  public class AsyncTcpConnection : IDisposable
  {
    /// <summary>
    /// m_connected is guarded by m_mutex; m_disposed is not locked.
    /// </summary>
    private bool m_connected;
    private bool m_disposed;
    private object m_mutex = new object();
    private ILogger m_logger = CoreLogger.GetLogger("AsyncTcpConnection");

    /// <summary>
    ///   TcpClient representation of this connection.
    /// </summary>
    public TcpClient Client { get; protected set; }

    /// <summary>
    ///   AsyncTcpServer instance that created this connection.
    /// </summary>
    public AsyncTcpServer OwnerServer { get; protected set; }

    /// <summary>
    ///   Indicates whether or not logging lines for frequent events should be suppressed.
    /// </summary>
    public bool SuppressLogging { get; set; }

    /// <summary>
    ///   Build an ITcpConnection out of a TcpClient instance.
    /// </summary>
    /// <param name="client">TcpClient instance to wrap.</param>
    public AsyncTcpConnection(TcpClient client)
    {
      Client = client;

      // Takes its initial state from the socket at construction time.
      SetConnected(client.Connected);
    }

    /// <summary>
    ///   Build an ITcpConnection out of a TcpClient instance taken from the specified Listener.
    /// </summary>
    /// <param name="client">TcpClient instance to wrap.</param>
    /// <param name="owner">AsyncTcpServer instance that created this connection.</param>
    public AsyncTcpConnection(TcpClient client, AsyncTcpServer owner)
      : this(client)
    {
      OwnerServer = owner;
    }

    /// <summary>
    ///   Begin an atomic asynchronous read request to be initiated from the connected client into the specified buffer.
    /// </summary>
    /// <param name="buffer">Byte[] buffer to write received data into.</param>
    /// <param name="offset">Offset location into the specified buffer to write starting at.</param>
    /// <param name="length">Number of bytes to read from the client at most.</param>
    /// <param name="finishAction">Action delegate to invoke upon the request completing.</param>
    public virtual void BeginRead(byte[] buffer, int offset, int length, Action<int, Exception> finishAction)
    {
      // use this method to ensure that if SSL is enabled and provided that we're not overriding 
      // how this works just by swapping the underlying stream
      BeginReadWithStream(Client.GetStream(), buffer, offset, length, finishAction);
    }

    /// <summary>
    ///   Begin an atomic asynchronous read request to be initiated from a stream into a buffer. 
    ///   This method alows for dependency injection into the underlying stream used for this
    ///   kind of request and is designed for dependent types to override to provide their own
    ///   kind of stream injection (such as inserting their own handling for SSL).
    /// </summary>
    /// <param name="stream">Stream to read bytes from.</param>
    /// <param name="buffer">Byte[] buffer to write received data into.</param>
    /// <param name="offset">Offset into the buffer to start writing bytes to.</param>
    /// <param name="length">Number of bytes to read at most from the stream.</param>
    /// <param name="finishAction">Action delegate to be invoked when the request has completed.</param>
    protected void BeginReadWithStream(Stream stream, byte[] buffer, int offset, int length, Action<int, Exception> finishAction)
    {
      // Synchronous failures are reported through finishAction with -1, so callers handle every
      // error in the one callback.
      try
      {
        // The stream travels in the state tuple so EndRead ends the read on the same stream that
        // began it, including a wrapped TLS stream.
        stream.BeginRead(buffer, offset, length, EndRead, Tuple.Create(finishAction, stream));
      }
      catch (Exception e)
      {
        // inform caller that the call failed
        finishAction.Invoke(-1, e);
      }
    }

    /// <summary>
    ///   Begin an atomic asynchronous write request to the connected client from the specified buffer.
    /// </summary>
    /// <param name="buffer">Byte[] buffer to read from while writing.</param>
    /// <param name="offset">Offset into the buffer to begin reading from.</param>
    /// <param name="length">Number of bytes to write.</param>
    /// <param name="finishAction">Action delegate to execute when the write completes.</param>
    public virtual void BeginWrite(byte[] buffer, int offset, int length, Action<Exception> finishAction)
    {
      // use this method to ensure that if SSL is enabled and provided that we're not overriding 
      // how this works just by swapping the underlying stream
      BeginWriteWithStream(Client.GetStream(), buffer, offset, length, finishAction);
    }

    /// <summary>
    ///   Begin an atomic asynchronous write request to a stream from the specified byte buffer. This method
    ///   allows for dependency injection into the underlying stream used for this kind of request and is
    ///   designed for dependent types to override to provide their own kind of stream injection (such as 
    ///   inserting their own handling for SSL).
    /// </summary>
    /// <param name="stream">Stream to write to.</param>
    /// <param name="buffer">Byte[] buffer to read bytes from.</param>
    /// <param name="offset">Offset into the buffer to begin reading at.</param>
    /// <param name="length">Number of bytes to write at most to the stream.</param>
    /// <param name="finishAction">Action delegate to execute when the write completes.</param>
    protected void BeginWriteWithStream(Stream stream, byte[] buffer, int offset, int length, Action<Exception> finishAction)
    {
      try
      {
        // The stream travels in the state tuple so EndWrite completes on the stream that began the
        // write.
        stream.BeginWrite(buffer, offset, length, EndWrite, Tuple.Create(finishAction, stream));
      }
      catch (Exception e)
      {
        // inform caller that the call failed
        finishAction.Invoke(e);
      }
    }

    /// <summary>
    ///   Query whether or not the connection is still connected to the client. 
    ///   If event oriented operation mode is used (OnDataAvailable, OnSendComplete) 
    ///   and IsConnected is set to True, it will always remain true until Close 
    ///   is called or until the connection to the client drops. In parameterless 
    ///   mode, this method is used to express the connection status of the object 
    ///   to the peer client.
    /// </summary>
    /// <returns>True if the connection is still connected, false otherwise.</returns>
    public bool Connected()
    {
      lock (m_mutex)
      {
        // defer back to base value if Client is no longer-settable
        return (m_connected && Client != null ? Client.Connected : m_connected);
      }
    }

    /// <summary>
    ///   Closes the underlying client, marks the connection as disconnected and
    ///   drops it from the owning server, if any.
    /// </summary>
    public virtual void Disconnect()
    {
      if (!SuppressLogging)
        m_logger.DebugFormat("Disconnecting");

      // Close errors are swallowed so the flag is still cleared and the server still informed.
      try
      {
        if (Client != null)
        {
          if (!SuppressLogging)
            m_logger.DebugFormat("Client is known, closing it");
          Client.Close();
        }
      }
      catch
      {
      }
      // Later BeginRead or BeginWrite calls then throw on Client before the stream try block,
      // instead of reaching finishAction.
      Client = null;

      // now set our boolean flag
      SetConnected(false);

      // drop the client from our server, if any
      if (OwnerServer != null)
      {
        if (!SuppressLogging)
          m_logger.DebugFormat("Server object available, informing it we're going away");

        // Runs on every Disconnect call, so a repeated call informs the server again; Dispose
        // guards only its own repeat.
        OwnerServer.DropClient(this);
      }
    }

    /// <summary>
    ///   IDisposable handler that closes all of our resources down as necessary.
    /// </summary>
    public void Dispose()
    {
      if (!m_disposed)
      {
        // call our disconnect operation to close streams down
        Disconnect();

        // mark this object as disposed
        m_disposed = true;
      }
    }

    private void EndRead(IAsyncResult result)
    {
      var context = (Tuple<Action<int, Exception>, Stream>)result.AsyncState;

      // Stays -1 if EndRead throws, so the callback gets -1 together with the exception.
      int bytesRead = -1;

      try
      {
        // get the data read from the client (if possible)
        bytesRead = context.Item2.EndRead(result);

        // invoke callback with no error or bytes (if read ends up being -1, we're actually disconnected)
        context.Item1.Invoke(bytesRead, null);
      }
      catch (Exception e)
      {
        // invoke callback with the error and problem
        context.Item1.Invoke(bytesRead, e);
      }
    }

    private void EndWrite(IAsyncResult result)
    {
      var context = (Tuple<Action<Exception>, Stream>)result.AsyncState;

      try
      {
        // try and do the write and if things work pass back no exceptions
        context.Item2.EndWrite(result);
        // Runs inside the try, so an exception thrown by the callback is caught and the callback
        // is invoked a second time with that exception.
        context.Item1.Invoke(null);
      }
      catch (Exception e)
      {
        // invoke callback with the error and problem
        context.Item1.Invoke(e);
      }
    }

    public void SetConnected(bool v)
    {
      lock (m_mutex)
      {
        m_connected = v;
      }
    }
  }
}
