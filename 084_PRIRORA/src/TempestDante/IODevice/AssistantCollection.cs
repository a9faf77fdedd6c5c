/*
 * Keeps a TCP client and stream to a remote endpoint, with a background retry thread, an
 * asynchronous read loop and ASCII writes. Connect only records the target and starts RetryLoop,
 * which calls TryConnect and sleeps 512 ms between failed attempts. On success TryConnect stops
 * the retry flag, so the thread ends, and it sets TCP keep-alive and starts reading. Each read is
 * appended to a buffer, which is handed to the data handler when the stream has no more bytes
 * pending. Read or write failures and a peer close call Disconnect(true), which starts retrying
 * the last endpoint. Client and stream are guarded by syncRoot; the retry fields are not.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    internal class SerialConnection
    {
        /// <summary>
        /// Used as the read buffer size in bytes, the keep-alive interval in milliseconds, and the
        /// sleep between failed connect attempts.
        /// </summary>
        private const int BufferSize = 512;
        /// <summary>
        /// The read callback, buffer and accumulator are created lazily by BeginReading and reused
        /// across reads and reconnects.
        /// </summary>
        private AsyncCallback readCallback;
        private byte[] readBuffer;
        private StringBuilder receivedData;

        private Action<string> dataReceivedHandler;
        private TcpClient tcpClient;
        private NetworkStream networkStream;

        /// <summary>
        /// Endpoint of the most recent successful connect. Disconnect(true) retries this endpoint
        /// rather than retryAddress.
        /// </summary>
        private string lastAddress;
        private int lastPort;

        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("SerialConnection", SourceLevels.Error);

        /// <summary>
        /// Twelve bytes in machine byte order, passed to IOControl KeepAliveValues: an on flag of
        /// 1, an idle time of 1024 ms and an interval of BufferSize (512 ms).
        /// </summary>
        private readonly byte[] keepAliveValues = Enumerable.Concat(
            Enumerable.Concat(
                Enumerable.Concat(
                    new System.Collections.Generic.List<byte>(), BitConverter.GetBytes((uint)1)),
                BitConverter.GetBytes(1024)),
            BitConverter.GetBytes(BufferSize)).ToArray();

        /// <summary>
        /// Monitor locks are reentrant, so IsConnected can take this lock again while TryConnect or
        /// Disconnect already holds it.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Written by caller threads and read by the retry thread without the lock; isRetrying is
        /// the loop's stop flag.
        /// </summary>
        private string retryAddress;
        private int retryPort;
        private Thread retryThread;
        private bool isRetrying = false;

        public SerialConnection()
        {
        }

        public event EventHandler ConnectionChanged;

        private void OnConnectionStateChanged()
        {
            ConnectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private TcpClient Client
        {
            get
            {
                lock (syncRoot)
                {
                    return tcpClient;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    tcpClient = value;
                }
            }
        }

        private NetworkStream Stream
        {
            get
            {
                lock (syncRoot)
                {
                    return networkStream;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    networkStream = value;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                lock (syncRoot)
                {
                    // All three conditions must hold: a client exists, it reports Connected, and a
                    // stream was obtained.
                    return Client != null && Client.Connected && Stream != null;
                }
            }
        }

        /// <summary>
        /// Closes the stream before the client, then clears both so IsConnected reports
        /// disconnected.
        /// </summary>
        private void CloseConnection()
        {
            // The lock is taken only inside the property accessors here; the callers, Disconnect
            // and TryConnect, already hold syncRoot around this call.
            Stream?.Close();
            Client?.Close();
            Client = null;
            Stream = null;
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Destroying SerialConnection");
        }

        /// <summary>
        /// Returns true only if this call made a new connection; when already connected it does
        /// nothing and returns false. The blocking TcpClient connect runs under syncRoot, so other
        /// members that need the lock wait for it.
        /// </summary>
        private bool TryConnect(string address, int port)
        {
            var connected = false;
            lock (syncRoot)
            {
                if (!IsConnected)
                {
                    try
                    {
                        TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                            "Attempting SerialConnection: {0}:{1}", address, port);
                        Client = new TcpClient(address, port);
                        Stream = Client.GetStream();
                        lastAddress = address;
                        lastPort = port;
                    }
                    catch (SocketException e)
                    {
                        TraceSource.TraceEvent(TraceEventType.Information, 0,
                            "Connect Connection exception: {0}", e);
                        // Clears any half-made client so IsConnected stays false and the next pass
                        // tries again.
                        CloseConnection();
                        return false;
                    }

                    connected = true;
                }
            }

            // These steps run outside the lock. Reading starts before the event is raised, so
            // handlers see a live connection.
            if (connected)
            {
                Client?.Client.IOControl(IOControlCode.KeepAliveValues, keepAliveValues.ToArray(), null);
                // Clearing isRetrying makes RetryLoop skip its sleep and exit after this pass, so
                // no thread runs while connected.
                StopRetrying();
                BeginReading();
                OnConnectionStateChanged();
                TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                    "SerialConnection Connected: {0}:{1}", address, port);
            }

            return connected;
        }

        /// <summary>
        /// Starts or redirects the retry thread toward the given endpoint.
        /// </summary>
        internal void Connect(string address, int port)
        {
            // Returns immediately. A null address makes RetryLoop skip connect attempts until a
            // later Connect supplies one.
            StartRetrying(address, port);
        }

        /// <summary>
        /// Closes the connection and, without retry, stops retrying. Only if something was open does
        /// it raise the state event and then either retry the last endpoint or stop retrying.
        /// </summary>
        internal void Disconnect(bool retry = false)
        {
            bool wasOpen;

            lock (syncRoot)
            {
                // Counts as open if either reference was still set. The event is raised only in
                // that case, so repeated Disconnect calls stay silent.
                wasOpen = Client != null || Stream != null;
                CloseConnection();
            }

            if (!retry)
            {
                StopRetrying();
            }

            if (wasOpen)
            {
                OnConnectionStateChanged();
                if (retry)
                {
                    StartRetrying(lastAddress, lastPort);
                }
                else
                {
                    StopRetrying();
                }
            }
        }

        private void RetryLoop()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("Serial DanteDevice KeepAlive Thread");
                var wasConnected = false;
                // Runs until shutdown or until StopRetrying or a successful connect clears
                // isRetrying.
                while (!LifetimeManagement.ApplicationIsShuttingDown && isRetrying)
                {
                    var isConnected = IsConnected;
                    if (!isConnected)
                    {
                        // wasConnected raises an extra state event when a connection seen on the
                        // previous pass is gone and reconnecting fails. For example, pass 1 is
                        // connected, pass 2 is not and TryConnect fails, so the event fires.
                        if (retryAddress != null && !TryConnect(retryAddress, retryPort) && wasConnected)
                        {
                            OnConnectionStateChanged();
                        }

                        if (isRetrying)
                            Thread.Sleep(BufferSize);

                    }
                    else
                    {
                        if (isRetrying)
                            Thread.Sleep(1024);
                    }

                    wasConnected = isConnected;
                }
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", e);
                // Rethrows only when the process is configured to end on unhandled exceptions;
                // otherwise the thread ends after tracing.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void StartRetrying(string address, int port)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                "Starting SerialConnection thread to address: {0}:{1}", address, port);
            retryAddress = address;
            retryPort = port;
            isRetrying = true;
            // At most one thread runs. A live thread picks up the new retryAddress and retryPort
            // on its next pass.
            if (retryThread == null || !retryThread.IsAlive)
            {
                retryThread = new Thread(RetryLoop)
                {
                    IsBackground = true,
                    Name = "Serial Retry Connection",
                    Priority = ThreadPriority.Normal
                };
                retryThread.Start();
            }
        }

        /// <summary>
        /// Does not wait for the thread; it exits when it next checks the flag, after any sleep in
        /// progress.
        /// </summary>
        private void StopRetrying()
        {
            isRetrying = false;
            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                "Stopping SerialConnection Retries: {0}:{1}", retryAddress, retryPort);
        }

        internal bool IsRetrying()
        {
            return isRetrying && retryThread != null;
        }

        /// <summary>
        /// When no writable stream exists, the data is silently dropped. Encoding.ASCII turns
        /// non-ASCII characters into '?'. A write IOException drops the connection and starts
        /// retrying.
        /// </summary>
        internal void SendData(string data)
        {
            var stream = Stream;
            if (stream != null && stream.CanWrite)
            {
                try
                {
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                        "SendData: Data to Send = {0}", data);
                    var bytes = Encoding.ASCII.GetBytes(data);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (System.IO.IOException ex)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0,
                        "SendData Connection Exception: {0}", ex);
                    Disconnect(true);
                }
            }
        }

        private void BeginReading()
        {
            var stream = Stream;
            if (stream == null || !stream.CanRead)
                return;

            if (readCallback == null)
                readCallback = ReadCallback;

            if (readBuffer == null)
                readBuffer = new byte[BufferSize];

            if (receivedData == null)
                receivedData = new StringBuilder();

            try
            {
                // Only one read is outstanding at a time; ReadCallback calls BeginReading again to
                // continue the loop.
                stream.BeginRead(readBuffer, 0, readBuffer.Length, readCallback, null);
            }
            catch (System.IO.IOException e)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0,
                    "ClientReading Connection Exception: {0}", e);
                Disconnect(true);
            }
        }

        private void ReadCallback(IAsyncResult result)
        {
            var stream = Stream;
            if (stream == null || !stream.CanRead)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    "ClientReadCallback: Invalid Client Stream");
                return;
            }

            try
            {
                var bytesRead = stream.EndRead(result);
                // A zero-byte read means the peer closed the connection, so the loop ends and a
                // reconnect is scheduled.
                if (bytesRead == 0)
                {
                    Disconnect(true);
                    return;
                }

                if (bytesRead > 0)
                {
                    string text = Encoding.ASCII.GetString(readBuffer, 0, bytesRead);
                    receivedData.Append(text);
                }

                // The buffer is delivered once no bytes are pending and it holds at least 2
                // characters. For example, "OK\r" read in one chunk is delivered whole, while a
                // lone single character waits for more. A message whose rest has not arrived yet
                // can be delivered in separate calls.
                if (!stream.DataAvailable && receivedData.Length > 1)
                {
                    string data = receivedData.ToString();
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                        "ClientReadCallback: Received Data = {0}", data);
                    dataReceivedHandler?.Invoke(data);
                    receivedData.Clear();
                }

                BeginReading();
            }
            catch (System.IO.IOException e)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0,
                    "ClientReadCallback Connection Exception: {0}", e);
                Disconnect(true);
            }
        }

        /// <summary>
        /// Replaces any earlier handler; null stops delivery, and received data is then still
        /// cleared after each chunk.
        /// </summary>
        public void SetDataHandler(Action<string> handler)
        {
            dataReceivedHandler = handler;
        }
    }
}
