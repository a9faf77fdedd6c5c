using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PRIRORA.NetworkUtils
{
    public class PriroraUdpClient : IDisposable
    {
        /// <summary>
        /// Multicast IP for listening.
        /// </summary>
        private readonly IPAddress multicastIp = IPAddress.Parse("225.0.0.37");

        /// <summary>
        /// Object used as the mutex for listening socket changes.
        /// </summary>
        private readonly object lockListeningSocketSpecifier = new object();

        /// <summary>
        /// Object used as the mutex for sending socket changes.
        /// </summary>
        private readonly object lockSendingSocketSpecifier = new object();

        /// <summary>
        /// Object used as the mutex for receive initialisation.
        /// </summary>
        private readonly object lockInitialisationSpecifier = new object();

        /// <summary>
        /// Data associated with sent packets that may not be sent immediately.
        /// </summary>
        private class PendingPacket
        {
            /// <summary>
            /// Any empty byte array. Used first to avoid an unnecessary .NET Framework reference,
            /// and second so that if we need to initialise every instance with an empty array we only
            /// need one.
            /// </summary>
            private static readonly byte[] EmptyByteArray = Array.Empty<byte>();

            /// <summary>
            /// The data to send.
            /// </summary>
            private readonly byte[] sendData;

            /// <summary>
            /// Positive >0 delay in milliseconds to wait after the packet has been sent before continuing SL_FROM_BUFFERS processing. */
            /// </summary>
            private readonly int delayAfterSendMs;

            /// <summary>
            /// Null data becomes the shared empty array, which the send thread then skips because
            /// its length is zero.
            /// </summary>
            public PendingPacket(byte[] data, int delayAfterSend = 0)
            {
                this.sendData = data ?? EmptyByteArray;
                this.delayAfterSendMs = delayAfterSend;

                // Delays above 1000 ms are clamped to 1000 because the pause blocks the single
                // send thread; e.g. 2500 becomes 1000 and the assert fires. Negative values are
                // kept, and the send loop ignores them.
                if (delayAfterSend > 1000)
                {
                    // We really can't have a long delay in this thread... clamp it.
                    this.delayAfterSendMs = 1000;
                    PriroraAssert.Assert(false, "PriroraUdpClient requested to delay for too long: " + delayAfterSend);
                }
            }

            /// <summary>
            /// Get the data to send.
            /// </summary>
            /// <returns>The byte array.</returns>
            public byte[] Data
            {
                get
                {
                    return this.sendData;
                }
            }

            /// <summary>
            /// Get the additional processing delay required to be observed once this packet has been sent.
            /// </summary>
            /// <returns>Wait time in milliseconds or 0.</returns>
            /// <remarks>
            /// This is purely a workaround for devices that need more time after listening to us... It
            /// is to not cause an immediate burst of SL_FROM_BUFFERSs when we previously spent a long time communicating
            /// to the other device.
            /// We really will need to recognise different devices and be able to configure different "packet-gaps"
            /// for each.
            /// </remarks>
            public int DelayAfterSend
            {
                get
                {
                    return this.delayAfterSendMs;
                }
            }
        }

        /// <summary>
        /// Function prototype for function to call to process a received portion of the UDP listener data.
        /// </summary>
        /// <param name="receivedBytes">The byte array received.</param>
        public delegate void PacketReceivedHandlerDelegate(
            byte[] receivedBytes);

        /// <summary>
        /// Handle to call to process a received portion of the UDP listener data.
        /// </summary>
        private PacketReceivedHandlerDelegate listenerPacketReceivedHandler;

        /// <summary>
        ///  The event from which to take Ip address changes.
        /// </summary>
        private readonly IHostNetworkInfoProvider hostNetworkInfoProvider;

        /// <summary>
        /// The receive notification event.
        /// </summary>
        private readonly AutoResetEvent receiveNotificationEvent = new AutoResetEvent(false);

        /// <summary>
        /// The send notification event.
        /// </summary>
        private readonly AutoResetEvent sendNotificationEvent = new AutoResetEvent(false);

        /// <summary>
        /// Local throttler for logging to avoid repetitive messages.
        /// </summary>
        private readonly MaxCountThrottler listeningPortSocketExceptionThrottle = new MaxCountThrottler(1);

        /// <summary>
        /// Listening port.
        /// </summary>
        private int? listenerPort;

        /// <summary>
        /// Listening endpoint.
        /// </summary>
        private IPEndPoint listeningEndpoint = null;

        /// <summary>
        /// UdpClient used for the udp listening.
        /// </summary>
        private UdpClient listener;

        /// <summary>
        /// Local IP address of network adapter serving the telephone switch.
        /// </summary>
        private IPAddress localIpAddress = null;

        /// <summary>
        /// Flag that the local IP has been assigned.
        /// </summary>
        private bool localIpAddressHasBeenSet;

        /// <summary>
        /// Error counter for condition reporting.
        /// </summary>
        private int unableToSetReceiveEnabledErrorCount = 0;

        /// <summary>
        /// Internal flag to enabled receipt of data.
        /// </summary>
        private bool receiveEnabled = false;

        /// <summary>
        /// Internal flag to enabled sending of data.
        /// </summary>
        private bool sendEnabled = false;

        /// <summary>
        /// Set once this client has been disposed, so the receive thread ends.
        /// </summary>
        private volatile bool disposed = false;

        /// <summary>
        /// Queue of data to be sent.
        /// </summary>
        private readonly Queue<PendingPacket> transmitQueue = new Queue<PendingPacket>();

        /// <summary>
        /// Used as the prefix of thread names and log messages.
        /// </summary>
        private readonly string udpClientName;

        /// <summary>
        /// A null port means no listening endpoint exists yet, so nothing is received or sent until
        /// SetPort supplies one. Without a provider the local address is IPAddress.Any, and no
        /// address-change events are followed.
        /// </summary>
        public PriroraUdpClient(int? port, IHostNetworkInfoProvider ipNetworkInfoProvider, string udpClientName)
        {
            this.listenerPort = port;
            this.udpClientName = udpClientName;

            if (this.listenerPort.HasValue)
            {
                this.listeningEndpoint = new IPEndPoint(this.multicastIp,
                    this.listenerPort.Value);
            }

            if (ipNetworkInfoProvider != null)
            {
                this.hostNetworkInfoProvider = ipNetworkInfoProvider;
                this.hostNetworkInfoProvider.IpAddressChanged += this.OnIpAddressChanged;
                // Runs only after the handler is attached, so a change raised during construction
                // is not missed.
                this.FindAndSetPrimaryLocalLanAddress();
            }
            else
            {
                this.localIpAddress = IPAddress.Any;
            }
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("PriroraUdpClient", SourceLevels.Information);

        /// <summary>
        /// Set whether this client is actually receiving data.
        /// </summary>
        public bool ReceiveEnabled
        {
            get
            {
                return this.receiveEnabled;
            }

            // Turning receive on starts the threads the first time. Turning it off only signals;
            // the socket closes after the receive loop next wakes.
            set
            {
                this.receiveEnabled = value;
                if (this.receiveEnabled)
                {
                    // This is to kickstart us into initialising the LAN adapter setup, if we're not doing it already.
                    this.InitialiseIfNecessary();
                }

                // Tickle us to notice a change in configuration.
                this.receiveNotificationEvent.Set();
            }
        }

        /// <summary>
        /// Set whether this client is actually sending data.
        /// </summary>
        public bool SendEnabled
        {
            get
            {
                return this.sendEnabled;
            }

            // This signals the receive event, not the send event, because the receive thread owns
            // the socket the send thread uses.
            set
            {
                this.sendEnabled = value;
                if (this.sendEnabled)
                {
                    this.InitialiseIfNecessary();
                }

                // Tickle us to notice a change in configuration.
                this.receiveNotificationEvent.Set();
            }
        }

        /// <summary>
        /// Set the handler for processing packets once an active fragment has been detected.
        /// </summary>
        /// <param name="packetReceivedHandler">The handler for received data.</param>
        public void SetReceivedPacketHandler(
            PacketReceivedHandlerDelegate packetReceivedHandler)
        {
            // The handler may be set only once, and it must not be null.
            PriroraAssert.Assert(this.listenerPacketReceivedHandler == null);
            PriroraAssert.Assert(packetReceivedHandler != null);

            this.listenerPacketReceivedHandler = packetReceivedHandler;
        }

        /// <summary>
        /// Set the port for when the tasks are started.
        /// </summary>
        /// <param name="port">The port to use for listening.</param>
        public void SetPort(int? port)
        {
            // Setting the same port again does nothing, so the open socket is not closed.
            if (port == this.listenerPort)
            {
                return;
            }

            // Cleared first so that the receive thread cannot rebuild a socket on the old port
            // while the old one is being closed.
            this.listenerPort = null;

            try
            {
                UdpClient oldListenerSocket;
                lock (this.lockListeningSocketSpecifier)
                {
                    oldListenerSocket = this.listener;
                    this.listener = null;
                }

                // Closing outside the lock makes a blocking Receive on the receive thread throw,
                // which ends its inner loop.
                oldListenerSocket?.Close();
            }
            catch (SocketException ex)
            {
                ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                    0,
                    this.udpClientName + " SetListenerPort: SocketException {0}: {1}", ex.ErrorCode, ex.Message);
            }

            lock (this.lockInitialisationSpecifier)
            {
                this.listenerPort = port;
                // Setting this flag makes the receive loop exit and rebuild with the new endpoint.
                this.localIpAddressHasBeenSet = true;
                this.listeningEndpoint = this.listenerPort.HasValue
                    ? new IPEndPoint(this.multicastIp, this.listenerPort.Value)
                    : null;
            }
        }

        /// <summary>
        /// Initialise threading, but only if it has not yet been done.
        /// </summary>
        private void InitialiseIfNecessary()
        {
            // The counter acts as a run-once guard: only the caller whose increment returns 1
            // starts the threads. The threads are started even if they are never needed again.
            if (this.unableToSetReceiveEnabledErrorCount == 0)
            {
                if (Interlocked.Increment(ref this.unableToSetReceiveEnabledErrorCount) == 1)
                {
                    this.InitialiseConnectionsAndThreads();
                }
            }
        }

        /// <summary>
        /// Send a packet of bytes to the multicast IP address on the listener port.
        /// </summary>
        /// <param name="data">The data bytes to send.</param>
        /// <param name="delayAfterSend">Optional delay after sending to observe after sending (for testability; must be less than 1000) */
        public void SendData(byte[] data, int delayAfterSend = 0)
        {
            // While sending is disabled the data is dropped, not queued.
            if (this.SendEnabled)
            {
                lock (this.lockSendingSocketSpecifier)
                {
                    this.transmitQueue.Enqueue(new PendingPacket(data, delayAfterSend));
                }

                this.sendNotificationEvent.Set();
            }
        }

        /// <summary>
        /// Initialise the connections and threads for communication.
        /// </summary>
        private void InitialiseConnectionsAndThreads()
        {
            // Both threads are background threads, so they do not keep the process alive.
            Thread receiveThread = new Thread(this.ClientSetupAndReceiveThread) { IsBackground = true, Name = this.udpClientName + " Rx" };
            ThreadManager.Add(receiveThread);
            receiveThread.Start();

            Thread sendThread = new Thread(this.SendThread) { IsBackground = true, Name = this.udpClientName + " Tx" };
            ThreadManager.Add(sendThread);
            sendThread.Start();
        }

        /// <summary>
        /// Event handler to prime us to re-read our source for the local IP address.
        /// </summary>
        private void OnIpAddressChanged(object sender, IpAddressChangeEventArgs e)
        {
            this.FindAndSetPrimaryLocalLanAddress();
        }

        /// <summary>
        /// Closes the current socket, then reloads the provider's address. The receive loop notices
        /// the flag and rejoins the group on the new adapter.
        /// </summary>
        private void FindAndSetPrimaryLocalLanAddress()
        {
            PriroraAssert.Assert(this.hostNetworkInfoProvider != null);

            // Stop sending on the old IP immediately to avoid sending to the new IP via the old endpointSend, or indeed sending messages in the wrong sequence.
            this.localIpAddress = null;

            try
            {
                UdpClient oldTransmitter;
                lock (this.lockListeningSocketSpecifier)
                {
                    oldTransmitter = this.listener;
                    this.listener = null;
                }

                oldTransmitter?.Close();
            }
            catch (SocketException ex)
            {
                ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                    0,
                    this.udpClientName + " SetLocalIpAddress: SocketException {0}: {1}", ex.ErrorCode, ex.Message);
            }

            // Secondary location of primary IP address - from our provider!
            string ipAddressString = string.Empty;
            try
            {
                // Get the IP address again:
                ipAddressString = this.hostNetworkInfoProvider.IpAddress;

                IPAddress ipAddress;
                if (string.IsNullOrEmpty(ipAddressString) ||
                    string.Equals(ipAddressString, "0.0.0.0", StringComparison.Ordinal) ||
                    string.Equals(ipAddressString, IPAddress.Loopback.ToString(), StringComparison.Ordinal))
                {
                    ((TraceSource)traceSource).TraceEvent(TraceEventType.Warning,
                        0,
                        "SetLocalIpAddress: no valid local IP address found for client \"{0}\"", this.udpClientName);
                    ipAddress = null;
                }
                else
                {
                    ipAddress = IPAddress.Parse(ipAddressString);
                }

                ((TraceSource)traceSource).TraceEvent(TraceEventType.Information,
                    0,
                    "{0} setting client local IP address to {1}", this.udpClientName, ipAddress != null ? ipAddressString : "null (\"" + ipAddressString + "\")");

                // Address and flag are set together under the lock that the receive thread takes
                // when it snapshots them.
                lock (this.lockInitialisationSpecifier)
                {
                    this.localIpAddress = ipAddress;
                    this.localIpAddressHasBeenSet = true;
                }
            }
            catch (FormatException)
            {
                ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                    0,
                    "{0} given invalid IP address {1}", this.udpClientName, ipAddressString);
            }
        }


        /// <summary>
        /// Thread function to track IP address changed and listen on a port for incoming data.
        /// </summary>
        private void ClientSetupAndReceiveThread()
        {
            // Registers the running thread with ThreadManager; the null argument is passed as it
            // stands.
            ThreadManager.Add((string)null);

            // This thread runs until shutdown or until this client is disposed
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown && !this.disposed)
            {
                // Sleeps until a ReceiveEnabled or SendEnabled setter signals; while both flags
                // are false, nothing else wakes this thread.
                this.receiveNotificationEvent.WaitOne();
                while ((this.ReceiveEnabled || this.SendEnabled) && !LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    try
                    {
                        // Make copies of our key data, with locking to ensure that the port and address are
                        // set together (or not).
                        IPAddress localIpAddress;
                        int? listenerPort;
                        lock (this.lockInitialisationSpecifier)
                        {
                            // The flag is cleared before the snapshot, so any address or port
                            // change after this point ends the inner receive loop.
                            this.localIpAddressHasBeenSet = false;
                            localIpAddress = this.localIpAddress;
                            listenerPort = this.listenerPort;
                        }

                        if ((localIpAddress != null) && listenerPort.HasValue)
                        {
                            UdpClient newListenerSocket = null;

                            try
                            {
                                // The socket binds to the port on all interfaces and joins the
                                // group only on the chosen adapter; loopback is off, so our own
                                // sends are not received.
                                newListenerSocket = new UdpClient(listenerPort.Value)
                                {
                                    MulticastLoopback = false
                                };
                                newListenerSocket.JoinMulticastGroup(this.multicastIp, localIpAddress);
                                // A successful join re-arms the throttle, so the next socket error
                                // is logged again.
                                this.listeningPortSocketExceptionThrottle.ResetState();

                                lock (this.lockListeningSocketSpecifier)
                                {
                                    // Publishing the socket here is what lets the send thread
                                    // transmit; until then its sends are skipped.
                                    this.listener = newListenerSocket;
                                }

                                // Receive blocks, so the flags are only checked after a datagram
                                // arrives or the socket is closed elsewhere.
                                while ((!this.localIpAddressHasBeenSet) && (this.ReceiveEnabled || this.SendEnabled))
                                {
                                    IPEndPoint source = null;
                                    byte[] envelopedata = newListenerSocket.Receive(ref source);
                                    try
                                    {
                                        // The socket is also kept open for sending only; packets
                                        // that arrive then are read and thrown away.
                                        if (this.ReceiveEnabled)
                                        {
                                            // A handler exception is logged and the loop
                                            // continues, so one bad packet does not drop the
                                            // socket.
                                            this.OnUdpPacketReceived(envelopedata);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                                            0,
                                            this.udpClientName + " ClientSetupAndReceiveThread: Exception processing message: {0}", ex);
                                    }
                                }
                            }
                            finally
                            {
                                // The socket is always unpublished and closed, even when Receive
                                // throws, so no closed socket stays visible to the send thread.
                                lock (this.lockListeningSocketSpecifier)
                                {
                                    this.listener = null;
                                }

                                newListenerSocket?.Close();
                            }
                        }
                        else
                        {
                            // pause while the local IP address or the port is not yet known
                            Thread.Sleep(2000);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex is SocketException sockex)
                        {
                            if (!this.listeningPortSocketExceptionThrottle.ShouldThrottle())
                            {
                                ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                                    0,
                                    this.udpClientName + " ClientSetupAndReceiveThread: SocketException {0}: {1}", sockex.ErrorCode, ex.Message);
                            }
                        }
                        else
                        {
                            ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                                0,
                                this.udpClientName + " ClientSetupAndReceiveThread: Exception: {0}", ex);
                        }

                        // Waits one second before retrying, so a port that is in use does not
                        // cause a tight retry loop.
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        /// <summary>
        /// Thread function to send packets on the transmit queue.
        /// </summary>
        private void SendThread()
        {
            ThreadManager.Add((string)null);

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Each signal drains the whole queue, so several enqueues raised by one Set are
                // still all sent.
                this.sendNotificationEvent.WaitOne();

                bool empty = false;
                while (!empty)
                {
                    PendingPacket l_envp = null;
                    lock (this.lockSendingSocketSpecifier)
                    {
                        if (this.transmitQueue.Count > 0)
                        {
                            l_envp = this.transmitQueue.Dequeue();
                        }
                        else
                        {
                            empty = true;
                        }
                    }

                    // Packets taken off the queue while sending is disabled are discarded,
                    // including their delay.
                    if (this.SendEnabled && l_envp != null)
                    {
                        byte[] data = l_envp.Data;
                        int dataSize = data.Length;
                        // Read once so that a concurrent SetPort cannot change the endpoint
                        // between the check and the send.
                        var destination = this.listeningEndpoint;
                        if (dataSize > 0 && destination != null)
                        {
                            try
                            {
                                // If no socket is published, the packet is dropped without any
                                // error being logged.
                                this.listener?.Send(data, dataSize, destination);
                            }
                            catch (Exception ex)
                            {
                                if (ex is SocketException sockex)
                                {
                                    ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                                        0,
                                        this.udpClientName + " SendData: SocketException {0}: {1}", sockex.ErrorCode, ex.Message);
                                }
                                else
                                {
                                    ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                                        0,
                                        this.udpClientName + " SendData: Exception: {0}", ex);
                                }
                            }
                        }

                        // The delay is applied even when the packet was skipped because it was
                        // empty or had no destination.
                        int delay = l_envp.DelayAfterSend;
                        if (delay > 0)
                        {
                            Thread.Sleep(delay);
                        }
                    }
                }
            }
        }

        protected void OnUdpPacketReceived(byte[] msg)
        {
            PacketReceivedHandlerDelegate handler = this.listenerPacketReceivedHandler;
            handler?.Invoke(msg);
        }

        #region IDisposable

        /// <summary>
        /// Receiving and sending are turned off and the socket closed, so the receive thread ends;
        /// the send thread is not stopped here and still holds a reference to its event.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose finds the events already disposed and does nothing.
            if (disposing && !this.disposed)
            {
                this.disposed = true;
                this.ReceiveEnabled = false;
                this.SendEnabled = false;
                // dispose managed state (managed objects).
                this.receiveNotificationEvent?.Dispose();
                this.sendNotificationEvent?.Dispose();
                this.listener?.Dispose();
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }


        #endregion
    }
}
