using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using PRIRORA.UtilsLib;

using PRIRORA.Severity;

namespace TempestDante.IODevice
{
  /// <summary>
  /// Client object for network serial connections.
  /// </summary>
  class SerialConnection
  {
    #region Network connection data.

    // Receive buffer size; also the retry delay and Keep Alive interval in milliseconds.
    const int BufferSizeAndInterval = 512;

    AsyncCallback readCallback;

    byte[] receiveBuffer;
    StringBuilder receivedText;

    Action<String> dataHandler;

    /// <summary>
    /// Bytes are laid out as three UInt32 values in machine byte order: enabled, 1024 ms idle time
    /// before the first probe, then 512 ms between probes. This order is what IOControl with
    /// KeepAliveValues expects.
    /// </summary>
    private readonly byte[] keepAliveValues =
      // Enable Keep Alive
        new List<byte>()
        .Concat(BitConverter.GetBytes(1u)) // On = (UInt32)1

        // Time before Keep Alive is sent.
        .Concat(BitConverter.GetBytes(1024u)) // KeepAlive = (UInt32)1024ms
        
        // Interval between Keep Alives
        .Concat(BitConverter.GetBytes((UInt32)BufferSizeAndInterval)) // Interval = (UInt32)512ms
        .ToArray();

    #endregion

    #region Serial connection control.

    private static readonly SeverityTraceSource notificationProducer = new SeverityTraceSource("SerialConnection", SourceLevels.Error);

    #endregion

    #region Public Events

    public event EventHandler ConnectionChanged;

    private void OnConnectionChanged()
    {
      ConnectionChanged?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    #region Network connection control.

    private TcpClient client;

    TcpClient Client
    {
      get
      {
        lock (connectionLock) { return client; }
      }
      set
      {
        lock (connectionLock) { client = value; }
      }
    }

    private NetworkStream clientStream;

    NetworkStream ClientStream
    {
      get
      {
        lock (connectionLock) { return clientStream; }
      }
      set
      {
        lock (connectionLock) { clientStream = value; }
      }
    }

    ///
    /// <summary>
    /// True if client is curently connected.
    /// </summary>
    public bool IsConnected
    {
      get
      {
        lock (connectionLock)
        {
          // The stream check matters because the client is set before its stream, so a client that
          // is Connected can still lack a stream for a moment.
          return
            Client != null &&
            Client.Connected &&
            ClientStream != null;
        }
      }
    }

    private String connectedHost;

    private Int32 connectedPort;

    private String retryHost;

    private Int32 retryPort;

    ///
    /// <summary>
    /// Disconnect any existing connection.
    /// </summary>
    ///
    private void CloseConnection()
    {
      // The stream is closed before the client and the fields are cleared afterwards, so
      // IsConnected turns false once both are gone.
      ClientStream?.Close();
      Client?.Close();

      Client = null;
      ClientStream = null;
    }

    Boolean TryConnect(String host, Int32 port)
    {
      Boolean flag = false;

      // Protect our connection socket object from race conditions.
      lock (connectionLock)
      {
        // Don't create a connection if we're already connected.
        if (IsConnected)
          return flag;

        // Create a new connection.
        try
        {
          // Open the connection.
          Client = new TcpClient(host, port);
          ClientStream = Client.GetStream();

          // Save off the connection parameters so they can be reused for reconnection attempts.
          connectedHost = host;
          connectedPort = port;
        }
        catch (SocketException x)
        {
          notificationProducer.TraceEvent(TraceEventType.Information, 0, "Connect Connection exception: {0}", x);
          // Partly made objects are dropped so a failed attempt leaves IsConnected false.
          CloseConnection();
          return false;
        }

        // We connected successfully.
        flag = true;
      }

      // TCP Keep Alive parameters are set outside the lock.
      if (flag)
      {
        // Runs outside the lock; Client may have been cleared by a concurrent Disconnect in
        // between, and the null-conditional skips it then.
        Client?.Client.IOControl(IOControlCode.KeepAliveValues, keepAliveValues.ToArray(), null);

        // Connected, so stop retrying.
        StopRetrying();

        // Start our receive callback loop.
        BeginReading();

        // We've connected, notify the UI.
        OnConnectionChanged();
      }

      return flag;
    }

    ///
    /// <summary>
    /// Connects to the given host and port, retrying in the background until connected.
    /// </summary>
    ///
    internal void Connect(String host, Int32 port)
    {
      StartRetrying(host, port);
    }

    private readonly Object connectionLock = new object();

    ///
    /// <summary>
    /// Explicitly disconnect
    /// </summary>
    ///
    internal void Disconnect(Boolean reconnect = false)
    {
      Boolean wasOpen = false;

      // Its okay to lock around the Client and Stream assignments.
      lock (connectionLock)
      {
        // Only a connection that was open raises ConnectionChanged, so repeated Disconnect calls
        // notify once.
        wasOpen = Client != null || ClientStream != null;
        CloseConnection();
      }

      if (!reconnect)
        StopRetrying();

      if (wasOpen)
      {
        OnConnectionChanged();

        if (reconnect)
        {
          // Normally, the user wants to disconnect, but if this was a
          // connection loss, they wanted to stay connected so we attempt
          // to reconnect.
          StartRetrying(connectedHost, connectedPort);
        }
        else
        {
          StopRetrying();
        }
      }
    }

    #endregion

    #region Retry thread code.

    private void RetryConnectLoop()
    {
      try
      {
        ThreadManager.AddAndSetDebugName("Serial DanteDevice KeepAlive Thread");

        var wasConnected = false;

        // This thread terminates when retryConnect is set to false or we connect.
        while (!LifetimeManagement.ApplicationIsShuttingDown && retryConnect)
        {
          var isConnected = IsConnected;
          // wasConnected holds the previous pass's state, so a failed reconnect right after a loss
          // reports the change once, not on every failed attempt.
          if (!isConnected)
          {
            // Re-establish connection.
            if (retryHost != null)
            {
              var flag = TryConnect(retryHost, retryPort);

              // Notify if the connection was lost and could not be restored.
              if (!flag && wasConnected)
                OnConnectionChanged();
            }

            // Delay if we're not dying so we don't peg the CPU.
            if (retryConnect)
              Thread.Sleep(BufferSizeAndInterval);
          }
          // Check the connection periodically.
          else if (retryConnect)
          {
            Thread.Sleep(1024);
          }

          wasConnected = isConnected;
        }
      }
      catch (Exception ex)
      {
        notificationProducer.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", ex);
        // The exception is logged, then rethrown only where the process is set to terminate on
        // unhandled exceptions; otherwise this thread just ends.
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
          throw;
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    private void StartRetrying(String host, Int32 port)
    {
      // Save off the connection parameters.
      retryHost = host;
      retryPort = port;

      // The flag is set before the thread check, so a loop still running picks up the new target
      // instead of ending.
      retryConnect = true;

      // Start a retry thread, if one isn't already running.
      if (retryThread == null || !retryThread.IsAlive)
      {
        retryThread = new Thread(RetryConnectLoop) { IsBackground = true, Name = "Serial Retry Connection", Priority = ThreadPriority.Normal };

        retryThread.Start();
      }
    }

    private Thread retryThread;

    private Boolean retryConnect;

    #endregion

    #region Data transfer control.

    private void StopRetrying()
    {
      retryConnect = false;
    }

    ///
    /// <summary>
    /// Sends the string on to the connection.
    /// </summary>
    ///
    internal void SendData(String data)
    {
      // A local copy keeps the write on one stream even if Disconnect clears the field
      // concurrently.
      NetworkStream serialStream = ClientStream;

      if (serialStream != null && serialStream.CanWrite)
      {
        try
        {
          // Characters outside ASCII are sent as '?' by this encoding.
          Byte[] sendBytes = Encoding.ASCII.GetBytes(data);
          serialStream.Write(sendBytes, 0, sendBytes.Length);
        }
          // Retry connection on network error.
        catch (System.IO.IOException x)
        {
          notificationProducer.TraceEvent(TraceEventType.Information, 0, "SendData Connection Exception: {0}", x);
          // A write failure closes the connection and starts reconnecting.
          Disconnect(true);
        }
      }
    }

    private void BeginReading()
    {
      NetworkStream serialStream = ClientStream;

      if (serialStream == null || serialStream.CanRead == false)
        return;

      // The callback delegate, buffer and builder are made once and reused on every reconnect, so
      // partial text from a dropped connection stays in the builder.
      if (readCallback == null)
        readCallback = ReadCallback;

      if (receiveBuffer == null)
        receiveBuffer = new Byte[BufferSizeAndInterval];

      if (receivedText == null)
        receivedText = new StringBuilder();

      try
      {
        // Accept any of the bytes we can receive.
        serialStream.BeginRead(receiveBuffer, 0, receiveBuffer.Length, readCallback, null);
      }
        // Retry connection on network error.
      catch (System.IO.IOException x)
      {
        notificationProducer.TraceEvent(TraceEventType.Information, 0, "ClientReading Connection Exception: {0}", x);
        Disconnect(true);
      }
    }

    private void ReadCallback(IAsyncResult ar)
    {
      NetworkStream serialStream = ClientStream;

      if (serialStream == null || serialStream.CanRead == false)
      {
        notificationProducer.TraceEvent(TraceEventType.Error, 0, "ClientReadCallback: Invalid Client Stream");
        return;
      }
      try
      {
        // A zero-byte read means the peer closed; the connection is dropped and reconnection
        // starts.
        Int32 bytesRead = serialStream.EndRead(ar);
        if (bytesRead == 0)
        {
          Disconnect(true);
          return;
        }
        if (bytesRead > 0)
        {
          // Received at least some bytes, convert them to a string and add to the string builder we're using to store the response.
          String stringRead = Encoding.ASCII.GetString(receiveBuffer, 0, bytesRead);

          receivedText.Append(stringRead);
        }

        // If there's no more data to be read, send the received string to the delegate.
        if (serialStream.DataAvailable == false && receivedText.Length > 1)
        {
          String receivedString = receivedText.ToString();

          notificationProducer.TraceEvent(TraceEventType.Verbose, 0, "ClientReadCallback: Received Data = {0}", receivedString);

          dataHandler?.Invoke(receivedString);
          receivedText.Clear();
        }

        // Wait for more data, repost the read request to the thread pool.
        BeginReading();
      }
      // Retry connection on network error.
      catch (System.IO.IOException x)
      {
        notificationProducer.TraceEvent(TraceEventType.Information, 0, "ClientReadCallback Connection Exception: {0}", x);
        Disconnect(true);
      }
    }

    #endregion

    #region Accessors.

    /// <summary>
    /// Used to specify a method to be called when data is received.
    /// </summary>
    /// <param name="handler">Method receiving the data.</param>
    public void SetDataHandler(Action<String> handler)
    {
      // The handler is meant to be set once; it is invoked from thread-pool read callbacks.
      PriroraAssert.Assert(this.dataHandler == null, "DataHandler can only be set once.");
      this.dataHandler = handler;
    }

    #endregion

  }
}
