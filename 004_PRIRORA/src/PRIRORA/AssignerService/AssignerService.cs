/*
 * Runs a single-instance WCF service that tracks remote clients and passes their calls to an
 * IAssignerLibSpecific library. Each client is held twice under one random instance ID: a
 * ClientConnectionData in clientConnections and an AssignerServiceSubscriberInfo in subscribers.
 * Clients join and leave through UpdateSubscription, which runs ConnectClient or DisconnectClient
 * under connectionsLock. The proxy, batch and alive calls are served only while a subscriber entry
 * exists, and each one refreshes that subscriber's LastUpdateTicks. A checker thread marks clients
 * that stay idle past ClientTimeoutMs as disconnected, removes them and closes their channels;
 * channel Faulted and Closed events start the same cleanup on a pool thread. A one-shot timer,
 * re-armed after each round, sends keep-alives; subscriber replies run on replyQueue,
 * ConnectionChanged events on connectionChangeQueue, and console commands inspect and tune the
 * service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerService
{
    /// <summary>
    /// InstanceContextMode.Single makes one object serve every client, and ConcurrencyMode.Single
    /// lets WCF dispatch only one service call at a time to it. The keep-alive timer, the checker
    /// thread, pool tasks and the reply queues still run alongside those calls, so the shared
    /// dictionaries need their own locks. MaxItemsInObjectGraph set to Int32.MaxValue removes the
    /// serializer's object count limit.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
                     ConcurrencyMode = ConcurrencyMode.Single,
                     AddressFilterMode = AddressFilterMode.Any,
                     MaxItemsInObjectGraph = Int32.MaxValue)]
    public class AssignerService :
        KeepAliveService,
        IAssignerService
    {
        #region Fields

        /// <summary>
        /// Identity of this server as sent to clients. UpdateSubscription copies the MAC address
        /// and machine name into every reply, and the instance ID goes out in each callback to a
        /// subscriber.
        /// </summary>
        private class ServerData
        {
            #region Properties

            public string ServerMacAddress { get; set; }
            /// <summary>
            /// Starts false and stays false until a hardware settings event supplies a non-empty
            /// address; LanAdapterHwSettingsChanged sets it together with ServerMacAddress.
            /// </summary>
            public bool ServerMacAddressValid { get; set; }
            public string ServerMachineName { get; set; }
            /// <summary>
            /// Drawn at random by NextInstanceId in the constructor and not changed afterwards.
            /// </summary>
            public int ServerInstanceId { get; set; }

            #endregion Properties

            /// <summary>
            /// Writes each field on its own console line, prefixed by preamble; the outer Show
            /// passes its own preamble plus two spaces, so these lines appear indented under
            /// "Server data:".
            /// </summary>
            public void Show(string preamble)
            {
                Console.WriteLine("{0}Server MAC Address {1}", preamble, ServerMacAddress);
                Console.WriteLine("{0}Server MAC Address Valid {1}", preamble, ServerMacAddressValid);
                Console.WriteLine("{0}Server Machine Name {1}", preamble, ServerMachineName);
                Console.WriteLine("{0}Server Instance ID {1}", preamble, ServerInstanceId);
            }
        }

        /// <summary>
        /// Static, so every AssignerService shares it. It is also handed to both PcActionQueue
        /// instances, so their trace output goes to the same source.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignerService", SourceLevels.Warning);
        /// <summary>
        /// Gap between keep-alive rounds after the first one. The timer is re-armed in SendKeepAlive
        /// with an infinite period, so a slow round never overlaps the next.
        /// </summary>
        private readonly TimeSpan keepAliveInterval = TimeSpan.FromSeconds(2.0);
        /// <summary>
        /// Created in StartKeepAlive and re-armed in SendKeepAlive, both under keepAliveTimerLock;
        /// the timer has an infinite period, so each firing must be re-armed explicitly.
        /// </summary>
        private Timer keepAliveTimer;
        /// <summary>
        /// Client connections keyed by instance ID. This is guarded by connectionsLock, except in
        /// GetClientData, which locks the dictionary object itself.
        /// </summary>
        private readonly Dictionary<int, ClientConnectionData> clientConnections = new Dictionary<int, ClientConnectionData>();
        /// <summary>
        /// The reference is readonly, but LanAdapterHwSettingsChanged rewrites its MAC fields from
        /// the adapter event thread while service calls read them.
        /// </summary>
        private readonly ServerData serverData;
        private readonly object keepAliveTimerLock = new object();
        /// <summary>
        /// Receives subscriber additions and removals, proxy and batch calls, and is used by the
        /// checker to post status messages when a control surface is dropped.
        /// </summary>
        private readonly IAssignerLibSpecific assignerLib;
        /// <summary>
        /// Callbacks to individual subscribers go through this queue, so the service thread that
        /// produced a reply does not wait on the client's network round trip.
        /// </summary>
        private readonly PcActionQueue replyQueue = new PcActionQueue("Assigner Service Reply Queue", trace);
        /// <summary>
        /// ConnectionChanged handlers run from this queue rather than inline, so
        /// CallClientConnectionChange can be called while connectionsLock is held without running
        /// subscriber code there.
        /// </summary>
        private readonly PcActionQueue connectionChangeQueue = new PcActionQueue("Assigner Service Connection Change Queue", trace);
        /// <summary>
        /// With this delay and keepAliveInterval, the first keep-alive round starts 10 s after
        /// construction and each later one 2 s after the previous round ends.
        /// </summary>
        private readonly TimeSpan keepAliveStartDelay = TimeSpan.FromSeconds(10.0);
        /// <summary>
        /// Subscriber info keyed by client instance ID. It is guarded by locking the dictionary
        /// itself, and sometimes while connectionsLock is already held. Keep that order,
        /// connectionsLock before subscribers, to avoid deadlock.
        /// </summary>
        private readonly Dictionary<int, AssignerServiceSubscriberInfo> subscribers = new Dictionary<int, AssignerServiceSubscriberInfo>();
        /// <summary>
        /// Guards clientConnections and whole connect, disconnect and prune sequences.
        /// </summary>
        private readonly object connectionsLock = new object();

        /// <summary>
        /// Client idle timeout in milliseconds, set from the console. Zero means the 2-minute
        /// default in DefaultClientTimeoutMs is used; see ClientTimeoutMs.
        /// </summary>
        private int clientTimeoutMs;

        /// <summary>
        /// Returned by AssignerServiceVersion.
        /// </summary>
        private const int ServiceVersion = 5;
        /// <summary>
        /// The checker sleeps this long before every pass, so a client is removed between 0 and
        /// about 3 s after its idle time passes ClientTimeoutMs, plus however long the pass itself
        /// takes.
        /// </summary>
        private const int ClientCheckerSleepMs = 3000; /* milliseconds */
        private const int VerySlowOperationMs = 30000; /* Warn about operations that take longer than 30s */
        /// <summary>
        /// CheckOperationTime thresholds. Cheap calls use 20 ms and UpdateSubscription uses 100 ms;
        /// warnings are written only in development mode.
        /// </summary>
        private const int FastOperationMs = 20; /* Warn about operations that take longer than 20ms */
        private const int SlowOperationMs = 100; /* Warn about operations that take longer than 100ms */
        /// <summary>
        /// Used when clientTimeoutMs is zero; 120000 ms is two minutes.
        /// </summary>
        private const int DefaultClientTimeoutMs = 120000; /* 2 mins */
        /// <summary>
        /// UpdateSubscription appends the machine name in single quotes to this and the other reply
        /// messages, except when an exception replaces the message.
        /// </summary>
        public const string ConnectedOkMsg = "Now connected to server";
        public const string DisconnectingMsg = "Disconnecting from server";
        public const string ErrorMsg = "Error during update from server";
        /// <summary>
        /// Backing delegate for ConnectionChanged. The add and remove accessors replace it with
        /// Interlocked.CompareExchange, and ConnectionChangedAction reads it once before invoking
        /// it.
        /// </summary>
        private EventHandler<ConnectionEventArgs> connectionChanged;
        /// <summary>
        /// Toggled from the console by AllowDisplay. When it is false, the proxy display and
        /// prepare calls log an error and do nothing, and the queued display messages are dropped
        /// without a log entry.
        /// </summary>
        private bool allowDisplay = true;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Not callable from outside; instances can only be made through the constructor that takes
        /// a library and a component type.
        /// </summary>
        private AssignerService()
        {
        }

        /// <summary>
        /// Initializes a new instance of the<see cref="AssignerService"/> class.
        /// </summary>
        /// <param name="assigner">
        /// The assigner.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        public AssignerService(IAssignerLibSpecific assigner, ComponentType type)
        {
            // assignerLib and serverData are set before the steps below start threads and event
            // handlers that read them.
            assignerLib = assigner;
            // The MAC address begins as the same fixed string that LanAdapterHwSettingsChanged
            // uses for an empty address, with ServerMacAddressValid left false.
            serverData = new ServerData
                                {
                                    ServerMachineName = ProcessUtil.MachineName,
                                    ServerInstanceId = NextInstanceId(),
                                    ServerMacAddress = "00bad0add000"
                                };
            // Only attaches a handler for later changes; no address is read here, so the MAC keeps
            // its initial value until the first HwSettingsChanged event.
            SubscribeToLanAdapterSettings(type);
            // Starts the checker thread that prunes idle and disconnected clients; it sleeps
            // before its first pass.
            StartClientChecker();
            RegisterCommands();
            // Started last so the first round, 10 s later, finds all fields set.
            StartKeepAlive();
        }

        #endregion Constructors

        #region IAssignerService

        #region proxy_to_proxy

        /// <summary>
        /// Called by the Assigner on the client, 'downstream' servers send to the non-local surface.
        /// Caller (downstream) sends to us (upstream) that we should get to client to send a message directly to another client
        /// </summary>
        /// <param name="instanceID">
        /// the instance ID of the client requesting to create a proxy
        /// </param>
        /// <param name="subscriberForwardingMessageHandle">
        /// a handle used by the subscriber to forward messages we send back for a particular display
        /// </param>
        /// <param name="functionId">
        /// the id of the function they are requesting
        /// </param>
        /// <returns>
        /// A handle to the child they want a proxy to (-1 on failure)
        /// </returns>
        int IAssignerService.CreateProxyControl(int instanceID, int subscriberForwardingMessageHandle, FunctionId functionId)
        {
            /* Warn if this call takes a long time */
            int startTicks = Environment.TickCount;

            // Subscriber lookup, the library call and every failure path share one try, so each
            // way out returns a handle or -1 and never throws back to the client.
            try
            {
                // The lookup also stamps LastUpdateTicks, so a proxy request counts as contact and
                // keeps the checker from timing this client out.
                if (CheckSubscriberExistsAndUpdateTicks(instanceID))
                {
                    return assignerLib.CreateProxyControl(instanceID, subscriberForwardingMessageHandle, functionId);
                }

                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "CreateProxyControl: Cannot find subscriber info for client {0}", instanceID);
                return -1;
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "CreateProxyControl: failed with {0}", e);
                return -1;
            }
            finally
            {
                // Runs on every return path, including both -1 returns, so each call's duration is
                // measured.
                CheckOperationTime("CreateProxyControl", startTicks, FastOperationMs);
            }
        }

        #endregion proxy_to_proxy

        #region batch_proxy_to_proxy_control

        /// <summary>
        /// Forwards a batch from a known subscriber to the library; input from an unknown instance
        /// ID is logged and dropped, and exceptions are logged rather than returned as faults.
        /// </summary>
        void IAssignerService.BatchInput(int instanceID, AssignerBatchSend assignerBatchSend)
        {
            /* Warn if this call takes a long time */
            int startTicks = Environment.TickCount;

            try
            {
                // A successful lookup refreshes the subscriber's idle clock, the same as for
                // CreateProxyControl.
                if (CheckSubscriberExistsAndUpdateTicks(instanceID))
                {
                    assignerLib.HandleBatchInput(instanceID, assignerBatchSend);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error,
                                    0,
                                    "BatchInput: Cannot find subscriber info for client {0}", instanceID);
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "BatchInput: failed with {0}", e);
            }
            finally
            {
                CheckOperationTime("BatchInput", startTicks, FastOperationMs);
            }
        }

        #endregion batch_proxy_to_proxy_control

        #region message_to_all_server_other_than_sender

        /// <summary>
        /// Called by the Assigner
        /// </summary>
        /// <param name="msg">
        /// Required string
        /// </param>
        void IAssignerService.SendMessage(string msg)
        {
            /* Warn if this call takes a long time */
            int startTicks = Environment.TickCount;

            // Nothing is forwarded or stored: the message is only traced, and no subscriber lookup
            // or tick refresh takes place.
            try
            {
                trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "SendMessage: AssignerService gets message \"{0}\"", msg);
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "SendMessage: failed with {0}", e);
            }
            finally
            {
                CheckOperationTime("SendMessage", startTicks, FastOperationMs);
            }
        }

        #endregion message_to_all_server_other_than_sender

        #region batch

        /// <summary>
        ///   creates our client data and AssignerServiceSubscriberSISD data.
        /// </summary>
        PRIRORA.NetworkTypes.ServerSubscriptionReplyArgs IAssignerService.UpdateSubscription(ClientSubscriptionRequestArgs callArgs)
        {
            /* Warn if this call takes a long time */
            int startTicks = Environment.TickCount;

            // The inner try turns command failures into an InvalidOrError reply. The outer catch
            // handles failures outside it, such as building subReply, and the method then falls
            // through to return null instead of a reply.
            try
            {
                trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "UpdateSubscription: '{0}'", callArgs);

                // Every reply carries the server MAC address and machine name, whatever the
                // command's outcome.
                var subReply = new ServerSubscriptionReplyArgs
                               {
                                   ServerMacAddress = serverData.ServerMacAddress,
                                   ServerMachineName = serverData.ServerMachineName
                               };
                // Any exception in the command leaves ClientId at its default and replaces the
                // whole message with the exception text.
                try
                {
                    // The whole command runs under connectionsLock, so it cannot interleave with
                    // the checker thread pruning clientConnections.
                    lock (connectionsLock)
                    {
                        // Each branch sets ServerStatus and ServerMessage; ClientId is set on a
                        // successful Connect, set to -1 on Disconnect, and left unset for the
                        // error cases.
                        switch (callArgs.Command)
                        {
                            case ServerConnectionCommand.Connect:
                                // ConnectClient draws a fresh random ID. The client must send it
                                // back in ClientDetails.InstanceId and on every later call, since
                                // all lookups use it.
                                var client = ConnectClient(callArgs);
                                subReply.ServerStatus = ServerConnectionStatus.ConnectedSuccessfully;
                                subReply.ServerMessage = ConnectedOkMsg;
                                subReply.ClientId = client.InstanceId;
                                break;
                            case ServerConnectionCommand.Disconnect:
                                // The client is dropped from the subscribers and marked
                                // disconnecting. Its channel is closed and its clientConnections entry
                                // removed later, by the checker thread.
                                DisconnectClient(callArgs.ClientDetails.InstanceId,
                                    "Asked to disconnect by client");
                                // -1 tells the client it no longer has an ID with this server.
                                subReply.ServerStatus = ServerConnectionStatus.Disconnected;
                                subReply.ServerMessage = DisconnectingMsg;
                                subReply.ClientId = -1;
                                break;
                            // Updates an existing subscriber rather than creating one, so it only
                            // works after a successful Connect.
                            case ServerConnectionCommand.UpdateSurfaceId:
                                // Takes the subscribers lock while connectionsLock is held, which
                                // matches the required lock order.
                                var subscriber = GetSubscriber(callArgs.ClientDetails.InstanceId);
                                if (subscriber == null)
                                {
                                    trace.TraceEvent(TraceEventType.Error,
                                                    0,
                                                    "UpdateSubscription: Could not find subscriber to update Surface ID.");
                                    subReply.ServerStatus = ServerConnectionStatus.InvalidOrError;
                                    subReply.ServerMessage = ErrorMsg;
                                }
                                else
                                {
                                    subReply.ServerStatus = ServerConnectionStatus.ConnectedSuccessfully;
                                    subReply.ServerMessage = ConnectedOkMsg;
                                    subReply.ClientId = subscriber.ClientInstanceId;
                                    // Index and ConnectivityMode are copied even when Index is
                                    // null, but SurfaceId is rebuilt only when Index has a value;
                                    // otherwise SurfaceId keeps its previous value while the reply
                                    // still says ConnectedSuccessfully.
                                    subscriber.ConnectionData.Index = callArgs.ClientDetails.Index;
                                    subscriber.ConnectionData.ConnectivityMode = callArgs.ClientDetails.ConnectivityMode;
                                    if (subscriber.ConnectionData.Index.HasValue)
                                    {
                                        subscriber.SurfaceId = new SurfaceId(subscriber.ConnectionData.ConnectivityMode,
                                            subscriber.ConnectionData.Index.Value);
                                    }
                                    else
                                    {
                                        trace.TraceEvent(TraceEventType.Error,
                                                        0,
                                                        "UpdateSubscription: Could not update Surface ID as Index was null.");
                                    }
                                }
                                break;
                            default:
                                trace.TraceEvent(TraceEventType.Error,
                                                0,
                                                "UpdateSubscription: Invalid command {0}", callArgs.Command);
                                subReply.ServerStatus = ServerConnectionStatus.InvalidOrError;
                                subReply.ServerMessage = "Invalid connection call";
                                break;
                        }
                        // Appended after every branch, including the error ones. For example, a
                        // Disconnect reply reads "Disconnecting from server" followed by a space
                        // and the machine name in single quotes.
                        subReply.ServerMessage += string.Format(" '{0}'", subReply.ServerMachineName);
                    }
                }
                catch (Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error,
                                    0,
                                    "Exception during UpdateSubscription '{0}'", e);
                    subReply.ServerStatus = ServerConnectionStatus.InvalidOrError;
                    // Replaces the message instead of appending to it, so exception replies carry
                    // no machine name suffix.
                    subReply.ServerMessage = "Exception during server update: '" + e.Message + "'";
                }
                return subReply;
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "UpdateSubscription: {0}", e);
            }
            finally
            {
                // Uses the 100 ms threshold because this call takes connectionsLock and may call
                // the library.
                CheckOperationTime("UpdateSubscription", startTicks, SlowOperationMs);
            }
            // Reached only after the outer catch; callers must allow for a null reply.
            return null;
        }

        #endregion batch

        #region ticks_and_management

        /// <summary>
        /// clientTicks is not used. The server's 64-bit tick count is returned, or 0 if reading it
        /// throws.
        /// </summary>
        long IAssignerService.GetServerTicks(long clientTicks)
        {
            /* Warn if this call takes a long time */
            int startTicks = Environment.TickCount;

            try
            {
                return (long)EnvironmentEx.TickCount64;
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "GetServerTicks: Exception: {0}", e);
            }
            finally
            {
                CheckOperationTime("GetServerTicks", startTicks, FastOperationMs);
            }
            return 0;
        }

        /// <summary>
        /// Heartbeat from the client. Refreshing LastUpdateTicks here is what keeps an otherwise
        /// quiet client from being pruned by CheckConnectedClients.
        /// </summary>
        void IAssignerService.TellSeverWereAlive(int instanceID)
        {
            /* Warn if this call takes a long time */
            int startTicks = Environment.TickCount;

            try
            {
                if (CheckSubscriberExistsAndUpdateTicks(instanceID))
                {
                    // Only compares session IDs and logs a mismatch; it does not change or remove
                    // the client.
                    CheckSessionId(instanceID);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error,
                                    0,
                                    "TellSeverWereAlive: Cannot find subscriber info for client {0}", instanceID);
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "TellSeverWereAlive: Exception: {0}", e);
            }
            finally
            {
                CheckOperationTime("TellSeverWereAlive", startTicks, FastOperationMs);
            }
        }

        #endregion ticks_and_management

        #endregion IAssignerService

        #region Public

        /// <summary>Occurs when connection changed.</summary>
        public event EventHandler<ConnectionEventArgs> ConnectionChanged
        {
            // Lock-free subscribe. It combines the new handler with the delegate it last read and
            // stores the result only if the field still holds that delegate. If another thread
            // changed the field first, CompareExchange returns the newer delegate and the loop
            // retries with it, so no concurrent add is lost.
            add
            {
                EventHandler<ConnectionEventArgs> handler = connectionChanged;
                EventHandler<ConnectionEventArgs> assumed;

                do
                {
                    assumed = handler;
                    EventHandler<ConnectionEventArgs> combined = (EventHandler<ConnectionEventArgs>)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref connectionChanged, combined, assumed);
                } while (handler != assumed);
            }
            // Same retry loop as add. Removing a handler that is not subscribed leaves the
            // delegate unchanged, so the exchange succeeds on the first pass.
            remove
            {
                EventHandler<ConnectionEventArgs> handler = connectionChanged;
                EventHandler<ConnectionEventArgs> assumed;

                do
                {
                    assumed = handler;
                    EventHandler<ConnectionEventArgs> removed = (EventHandler<ConnectionEventArgs>)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref connectionChanged, removed, assumed);
                } while (handler != assumed);
            }
        }

        #endregion Public

        #region NonPublic

        /// <summary>
        /// A static cryptographic generator shared by all instances; it supplies both the server ID
        /// and every client ID.
        /// </summary>
        private static readonly RandomNumberGenerator instanceIdGenerator = RandomNumberGenerator.Create();

        private static int NextInstanceId()
        {
            // Four random bytes fill exactly one Int32 for BitConverter.
            var bytes = new byte[4];
            instanceIdGenerator.GetBytes(bytes);
            // The sign bit is masked off, so IDs range from 0 to int.MaxValue. For example, bytes
            // giving -5 (0xFFFFFFFB) become 0x7FFFFFFB, which is 2147483643. IDs are not checked
            // for uniqueness here; ConnectClient removes any existing client holding the same
            // ID.
            return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
        }

        /// <summary>
        /// Read by Show and sent to subscribers in callbacks; it is fixed for the object's
        /// lifetime.
        /// </summary>
        public int ServerInstanceId
        {
            get { return serverData.ServerInstanceId; }
        }

        /// <summary>
        /// Called only from the constructor.
        /// </summary>
        private void StartKeepAlive()
        {
            trace.TraceEvent(TraceEventType.Information,
                            0,
                            "StartKeepAlive: Starting keep alive timer for AssignerService.");
            lock (keepAliveTimerLock)
            {
                // Fires once. SendKeepAlive re-arms it after each round, so at most one keep-alive
                // round is running at a time.
                this.keepAliveTimer = new Timer(SendKeepAlive, null, keepAliveStartDelay, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Gets list of the clients
        /// </summary>
        /// <returns>
        /// a dictionary with the connections
        /// </returns>
        private Dictionary<int, ClientConnectionData> GetClients()
        {
            lock (connectionsLock)
            {
                // Returns a copy so the caller can loop over it without holding connectionsLock
                // while making slow network calls.
                return new Dictionary<int, ClientConnectionData>(clientConnections);
            }
        }

        /// <summary>
        /// The parameter is the timer state, which is always null.
        /// </summary>
        private void SendKeepAlive(object state)
        {
            /* This will be the last keep alive sent by this class. */
            if (LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Returning before the try means the finally below never runs, so the timer is not
                // re-armed and keep-alives stop for good.
                return;
            }
            try
            {
                // Names the timer thread for diagnostics; the finally clears the name even when
                // the round fails.
                ThreadManager.AddAndSetDebugName("AssignerService.SendKeepAlive");

                // A client added after this snapshot gets its first keep-alive in the next round,
                // and one removed during the round may still be tried; the State check below
                // filters closed channels.
                var clients = GetClients();
                foreach (var clientPair in clients)
                {
                    // Per-client try, so one broken callback channel does not keep the remaining
                    // clients from getting their keep-alive.
                    try
                    {
                        trace.TraceEvent(TraceEventType.Verbose,
                                        0,
                                        "AssignerService: SendKeepAlive: Sending keep alive.");
                        // ExecutionContext is the OperationContext stored by UpdateClientChannel.
                        // If it is null, the resulting exception lands in the per-client catch and
                        // that client is skipped for this round.
                        var channel1 = clientPair.Value.ExecutionContext.GetCallbackChannel<IAssignerServiceCallback>();
                        // Channels in any other state are skipped without logging; closing and
                        // removing them is left to the channel event handlers and the checker.
                        if (((ICommunicationObject)channel1).State == CommunicationState.Opened)
                        {
                            // A one-way callback whose text includes this host's main IP address,
                            // so the client can tell which server sent it.
                            channel1.OneWayKeepAlive(
                                "Keep alive from IAssignerService (on " +
                                Singleton<HostNetworkInfo>.Instance.GetMainIpAddress() + ")");
                        }
                    }
                    catch (Exception exc)
                    {
                        trace.TraceEvent(TraceEventType.Error,
                                        0,
                                        string.Format(
                                            "[AssignerService: SendKeepAlive: Sending keep alive failed with: {0}",
                                            exc.Message));
                    }
                }
            }
            catch (Exception exc)
            {
                // Reached only for failures outside the per-client loop body, such as taking the
                // client snapshot.
                trace.TraceEvent(TraceEventType.Error,
                                    0,
                                    string.Format(
                                        "[AssignerService: SendKeepAlive: Unexpected exception: {0}", exc));
            }
            finally
            {
                try
                {
                    // Shutdown is checked again so that no new round is scheduled once shutdown
                    // has begun during this round.
                    if (!LifetimeManagement.ApplicationHasBegunShuttingDown)
                    {
                        lock (keepAliveTimerLock)
                        {
                            // Locked against StartKeepAlive creating the timer. The null check covers a
                            // callback running before the field is set.
                            this.keepAliveTimer?.Change(this.keepAliveInterval, Timeout.InfiniteTimeSpan);
                        }
                    }
                }
                catch (Exception exc)
                {
                    trace.TraceEvent(TraceEventType.Error,
                                        0,
                                        string.Format(
                                            "[AssignerService: SendKeepAlive: Exception resetting timer {0}", exc));
                }
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Utility method to get the service/subscriber for the client with
        /// the specified ID.
        /// </summary>
        /// <param name="instanceID">
        /// Instance ID of client to get subscriber for.
        /// </param>
        /// <returns>
        /// Subscriber info for given client
        /// </returns>
        private AssignerServiceSubscriberInfo GetSubscriber(int instanceID)
        {
            AssignerServiceSubscriberInfo subscriber;
            // May be called with connectionsLock already held; see the lock order note on
            // subscribers.
            lock (subscribers)
            {
                subscribers.TryGetValue(instanceID, out subscriber);
            }
            return subscriber;
        }

        /// <summary>
        ///   returns all subscribers in a safe manner by copying the list in a lock, then returning...
        /// </summary>
        /// <returns>
        /// list of informartion about the subscribers
        /// </returns>
        private IEnumerable<AssignerServiceSubscriberInfo> GetSubscribers()
        {
            // Copies the values into an array under the lock, so callers can loop and call each
            // subscriber without holding the lock; subscribers added or removed afterwards are not
            // seen.
            AssignerServiceSubscriberInfo[] subscriberInfo;
            lock (subscribers)
            {
                subscriberInfo = new AssignerServiceSubscriberInfo[subscribers.Values.Count];
                subscribers.Values.CopyTo(subscriberInfo, 0);
            }
            return subscriberInfo;
        }

        /// <summary>
        /// Must run on a WCF operation thread, since OperationContext.Current is read for the
        /// trace, for UpdateClientChannel and for the subscriber info. The new subscriber captures
        /// that context, and its callback channel is used for every later reply.
        /// </summary>
        private void AddServiceAndAssignerSubscriber(ClientConnectionData newClientInstanceID, ServerLocation location, string caller)
        {
            trace.TraceEvent(TraceEventType.Verbose,
                            0,
                            string.Format("AddServiceAndAssignerSubscriber: called because: \"{0}\" with ", caller) +
                            string.Format("{0} channel session ID {1}", newClientInstanceID, OperationContext.Current.Channel.SessionId));
            // Outside the try, so a failure here goes back to ConnectClient and on to
            // UpdateSubscription's catch instead of only marking the client Disconnected.
            UpdateClientChannel(newClientInstanceID);
            try
            {
                var subscriberInfo = new AssignerServiceSubscriberInfo(OperationContext.Current,
                        newClientInstanceID,
                        location,
                        this);
                lock (subscribers)
                {
                    // The library is told about the subscriber before the dictionary changes, both
                    // under the subscribers lock.
                    assignerLib.AddSubscriberInstance(subscriberInfo);
                    // An entry with the same ID is prepared for removal and replaced rather than
                    // added again, so Dictionary.Add cannot throw for a repeated ID.
                    if (subscribers.ContainsKey(subscriberInfo.ClientInstanceId))
                    {
                        subscribers[subscriberInfo.ClientInstanceId].PrepareSubscriberForRemoval();
                        subscribers[subscriberInfo.ClientInstanceId] = subscriberInfo;
                    }
                    else
                    {
                        subscribers.Add(subscriberInfo.ClientInstanceId, subscriberInfo);
                    }
                    trace.TraceEvent(TraceEventType.Information,
                                    0,
                                    "AddSubscriber: adding {0}-{1}", subscriberInfo.ConnectionData.EndpointType,
                                    subscriberInfo.ConnectionData.InstanceId);
                }
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "AddSubscriber: exception {0}", exc);
                // The connection stays in clientConnections with Disconnected status, but no
                // subscriber is stored for it.
                newClientInstanceID.ClientStatus = ClientConnectionStatus.Disconnected;
            }
        }

        /// <summary>
        /// Linear scan of subscribers for the one whose stored context uses this channel object;
        /// the comparison is by reference, and the first match wins.
        /// </summary>
        private AssignerServiceSubscriberInfo GetServiceSubscriberWithChannel(IContextChannel channel)
        {
            trace.TraceEvent(TraceEventType.Verbose,
                            0,
                            "GetServiceSubscriberWithChannel called with channel {0}", channel.SessionId);
            AssignerServiceSubscriberInfo rc = null;
            lock (subscribers)
            {
                foreach (AssignerServiceSubscriberInfo sub in subscribers.Values)
                {
                    // Null entries are skipped, so the scan also tolerates a null value in the
                    // dictionary.
                    if (sub != null && sub.Context.Channel == channel)
                    {
                        trace.TraceEvent(TraceEventType.Verbose,
                                        0,
                                        "GetServiceSubscriberWithChannel got: {0}", sub);
                        rc = sub;
                        break;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Removes a specified client information.
        /// </summary>
        /// <param name="clientInstanceID">
        /// instance ID of the client to remove
        /// </param>
        /// <param name="caller">
        /// who called this method
        /// </param>
        private void RemoveServiceAndAssignerSubscriberInfo(ClientConnectionData clientInstanceID, string caller)
        {
            // Removes the client from the library first, even when subscribers has no entry for
            // it, then prepares and drops the subscriber entry. Exceptions are logged and not
            // thrown, so callers carry on with channel cleanup.
            try
            {
                trace.TraceEvent(TraceEventType.Warning,
                                0,
                                "RemoveServiceAndAssignerSubscriberInfo called because \"{0}\"" + " connection" +
                                " data {1}", caller,
                                clientInstanceID.DiagName());
                assignerLib.RemoveSubscriberInstance(clientInstanceID.InstanceId);
                lock (subscribers)
                {
                    if (subscribers.ContainsKey(clientInstanceID.InstanceId))
                    {
                        subscribers[clientInstanceID.InstanceId].PrepareSubscriberForRemoval();
                        // Copies the subscriber's last contact time into the connection before the
                        // subscriber is dropped, because the checker falls back to
                        // ContactTickCount once no subscriber exists. For example, a client last
                        // heard from at tick 5000000 keeps 5000000 as its contact time instead of
                        // an older value.
                        clientInstanceID.ContactTickCount = subscribers[clientInstanceID.InstanceId].LastUpdateTicks;
                        subscribers.Remove(clientInstanceID.InstanceId);
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "RemoveClientSubscriberInfo exception: {0}", e.Message);
            }
        }

        /// <summary>
        /// Removes the specified client connection from the client connections list.
        /// </summary>
        /// <param name="instanceID">
        /// Client connection to remove.
        /// </param>
        private void RemoveConnection(ClientConnectionData instanceID)
        {
            trace.TraceEvent(TraceEventType.Verbose,
                            0,
                            "RemoveConnnection called for {0}", instanceID.DiagName());

            // Monitor locks are re-entrant, so this is safe from the checker and
            // HandleChannelFaultOrClose, which already hold connectionsLock when they call here.
            lock (connectionsLock)
            {
                if (clientConnections.ContainsKey(instanceID.InstanceId))
                {
                    clientConnections.Remove(instanceID.InstanceId);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                                    "RemoveConnnection: cannot find connection for client {0}", instanceID.DiagName());
                }
            }
        }

        private void AddConnection(ClientConnectionData instanceId)
        {
            // Re-entered when called from ConnectClient, which runs inside UpdateSubscription's
            // connectionsLock.
            lock (connectionsLock)
            {
                // Dictionary.Add throws on a duplicate ID. ConnectClient removes any client
                // holding the same ID before calling this.
                clientConnections.Add(instanceId.InstanceId, instanceId);
            }
        }

        /// <summary>
        /// Handles channel faults and closures.
        /// </summary>
        /// <param name="channel">
        /// Channel object.
        /// </param>
        private void HandleChannelFaultOrClose(IContextChannel channel)
        {
            // Runs on a pool thread after a channel fault or close. Holding connectionsLock keeps
            // the subscriber removal, the channel cleanup and the clientConnections removal together as one
            // step.
            lock (connectionsLock)
            {
                // Takes the subscribers lock inside connectionsLock, in the required order.
                var subInfo = GetServiceSubscriberWithChannel(channel);
                if (subInfo != null)
                {
                    RemoveServiceAndAssignerSubscriberInfo(subInfo.ConnectionData, "SubscriberError");
                }

                // Remove the client
                ClientConnectionData clientData = GetClientDataForChannel(channel);
                // Null when the client was already removed, for example by the checker or by an
                // earlier event for the same channel.
                if (clientData != null)
                {
                    // Status is set before the channel is closed and the entry is removed, so the
                    // queued notification copy reports Disconnected.
                    clientData.ClientStatus = ClientConnectionStatus.Disconnected;
                    CloseChannel(clientData);
                    RemoveConnection(clientData);
                    CallClientConnectionChange(clientData);
                }
            }
        }

        private ClientConnectionData GetClientDataForChannel(IContextChannel channel)
        {
            // Must be called with connectionsLock held, since it reads clientConnections.
            var matchingClients = (from client in clientConnections.Values where client.Channel == channel select client).ToList();
            // Only the first match is used; the count is only traced.
            trace.TraceEvent(TraceEventType.Verbose,
                            0,
                            "GetClientDataForChannel : got {0} clientConnection(s)",
                            matchingClients.Count);
            return matchingClients.FirstOrDefault();
        }

        /// <summary>
        /// Handle client channel faulted event.
        /// </summary>
        /// <param name="sender">
        /// sender of event.
        /// </param>
        /// <param name="e">
        /// Standard .NET events argument.
        /// </param>
        private void ChannelFaulted(object sender, EventArgs e)
        {
            /* Move the work off the WCF callback thread */
            var channel = (IContextChannel)sender;
            trace.TraceEvent(TraceEventType.Error,
                            0,
                            "ChannelFaulted event fired for sessionId {0}", channel.SessionId);
            // The rest runs on a pool thread, where it waits for connectionsLock; the event
            // handler itself returns at once.
            Task.Run(
                () =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("AssignerService.ChannelFaulted");
                        this.HandleChannelFaultOrClose(channel);
                    }
                    catch (Exception ex)
                    {
                        trace.TraceEvent(TraceEventType.Error,
                                        0,
                                        "ChannelFaulted: Got exception: {0}", ex);
                        // Rethrown only when that process setting is on; otherwise the exception
                        // is logged and dropped.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
        }

        /// <summary>
        /// Handle client channel closed event.
        /// </summary>
        /// <param name="sender">
        /// sender of event.
        /// </param>
        /// <param name="e">
        /// Standard .NET events argument.
        /// </param>
        private void ChannelClosed(object sender, EventArgs e)
        {
            /* Move the work off the WCF callback thread */
            var channel = (IContextChannel)sender;
            trace.TraceEvent(TraceEventType.Error,
                            0,
                            "ChannelClosed event fired for sessionId {0}", channel.SessionId);
            // Same handling as the Faulted event. A channel that faults and then closes can run
            // HandleChannelFaultOrClose twice, and the second run finds nothing to remove.
            Task.Run(
                () =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("AssignerService.ChannelClosed");
                        this.HandleChannelFaultOrClose(channel);
                    }
                    catch (Exception ex)
                    {
                        trace.TraceEvent(TraceEventType.Error,
                                        0,
                                        "ChannelClosed: Got exception: {0}", ex);
                        // Same rethrow rule as in ChannelFaulted.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
        }

        /// <summary>
        /// Closes the specified channel.
        /// </summary>
        /// <param name="clientData">
        /// Client's connection data, whose OCC is checked.
        /// </param>
        private void CloseChannel(ClientConnectionData clientData)
        {
            trace.TraceEvent(TraceEventType.Verbose,
                            0,
                            "CloseChannel called with connection: {0}", clientData.DiagName());
            // A connection without a channel has nothing to close.
            if (clientData.Channel == null)
            {
                return;
            }
            try
            {
                // The handlers are detached first, so closing this channel does not fire
                // ChannelClosed again for a client that is already being removed.
                clientData.Channel.Faulted -= ChannelFaulted;
                clientData.Channel.Closed -= ChannelClosed;
                // A faulted WCF channel cannot be closed gracefully, so it is aborted instead.
                if (clientData.Channel.State == CommunicationState.Faulted)
                {
                    clientData.Channel.Abort();
                }
                else if (clientData.Channel.State != CommunicationState.Closed)
                {
                    // Held in a local so the completion callback acts on this exact channel
                    // object.
                    var channel_ = clientData.Channel;
                    // BeginClose returns without waiting, so callers holding connectionsLock are
                    // not held up for the 5 s close timeout. If EndClose throws, for example on
                    // timeout, the callback aborts the channel.
                    clientData.Channel.BeginClose(new TimeSpan(0, 0, 5), EndClose, null);

                    void EndClose(IAsyncResult ar)
                    {
                        try
                        {
                            channel_.EndClose(ar);
                        }
                        catch
                        {
                            channel_.Abort();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "CloseChannel exception {0}", e);
                // Abort is the fallback when detaching handlers or starting the close throws.
                clientData.Channel.Abort();
            }
        }

        private ClientConnectionData GetClientData(int instanceID)
        {
            ClientConnectionData clientData;
            // This locks the dictionary object itself, not connectionsLock, so it does not block
            // the other users of clientConnections.
            lock (clientConnections)
            {
                clientConnections.TryGetValue(instanceID, out clientData);
            }
            return clientData;
        }

        /// <summary>
        /// Copies the client's endpoint details into a new connection record with the given ID and
        /// registers it; AddConnection throws if the ID is already present.
        /// </summary>
        private ClientConnectionData AddNewClient(EndpointConnectionData clientData, int instanceID)
        {
            var data = new ClientConnectionData(clientData) { InstanceId = instanceID };
            AddConnection(data);
            trace.TraceEvent(TraceEventType.Verbose, 0,
                            "AddNewClient: Added new client connection '{0}'", clientData);
            return data;
        }

        /// <summary>
        /// Compares the session of the context stored at connect time with the current call's
        /// session. A missing record, a null context and a mismatch are each only logged.
        /// OperationContext.Current must be set, so this is only called from service operations.
        /// </summary>
        private void CheckSessionId(int instanceId)
        {
            var clientData = GetClientData(instanceId);
            if (clientData != null)
            {
                if (clientData.ExecutionContext == null)
                {
                    trace.TraceEvent(TraceEventType.Warning,
                                    0,
                                    "CheckSessionId: Stored OperationContext is null for clinet with InstanceID {0}",
                                    instanceId);
                    return;
                }
                if (clientData.ExecutionContext.Channel.SessionId != OperationContext.Current.Channel.SessionId)
                {
                    trace.TraceEvent(TraceEventType.Warning,
                                    0,
                                    "CheckSessionId: Session ID has changed for client with Instance ID {0}. " +
                                    "Session was {1} now {2}",
                                    instanceId,
                                    clientData.ExecutionContext.Channel.SessionId,
                                    OperationContext.Current.Channel.SessionId);
                    return;
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Warning,
                                0,
                                "CheckSessionId: Could not find data for client with InstanceID {0}",
                                instanceId);
            }
        }

        /// <summary>
        /// Acts only on the first call for a connection, when no context is stored yet, so the
        /// Faulted and Closed handlers are attached once; later calls change nothing.
        /// </summary>
        private void UpdateClientChannel(ClientConnectionData clientData)
        {
            if (clientData.ExecutionContext == null)
            {
                trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "UpdateClientChannel client {0}-{1} status={2}", clientData.InstanceId,
                                clientData.EndpointType, clientData.ClientStatus);
                // The stored context is what SendKeepAlive and CheckSessionId use later to reach
                // the client's callback channel and session.
                clientData.ExecutionContext = OperationContext.Current;
                clientData.Channel.Faulted += ChannelFaulted;
                clientData.Channel.Closed += ChannelClosed;
            }
        }

        /// <summary>
        /// Loops until shutdown begins and sleeps before each pass, so the first check runs about 3
        /// s after the thread starts. An exception ends only the current pass; the loop continues.
        /// </summary>
        private void CheckConnectedClients()
        {
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                Thread.Sleep(ClientCheckerSleepMs);
                try
                {
                    lock (connectionsLock)
                    {
                        // Loops over a copy, because entries are removed from clientConnections inside the
                        // loop.
                        foreach (var dataPair in clientConnections.Values.ToList())
                        {
                            trace.TraceEvent(TraceEventType.Verbose,
                                            0,
                                            "Checking client {0}", dataPair);
                            var subInfo = GetSubscriber(dataPair.InstanceId);
                            // Idle time is measured from the subscriber's LastUpdateTicks while
                            // one exists, otherwise from ContactTickCount. In the default
                            // unchecked context the int subtraction also works across a TickCount
                            // wrap: a last update at int.MaxValue - 1000 and a current value of
                            // int.MinValue + 2000 give 3001 ms.
                            int idleMs = subInfo != null
                                             ? Environment.TickCount - subInfo.LastUpdateTicks
                                             : Environment.TickCount - dataPair.ContactTickCount;
                            // With the default timeout, a client idle for 130000 ms passes 120000
                            // and is marked Disconnected; the block below then removes it in the
                            // same pass.
                            if (idleMs > ClientTimeoutMs)
                            {
                                // This client hasn't made contact for too long. Remove it from the list of client connections.
                                dataPair.ClientStatus = ClientConnectionStatus.Disconnected;
                                trace.TraceEvent(TraceEventType.Warning,
                                                0,
                                                "client {0} has not made contact for {1} ticks, removing from connections.",
                                                dataPair.DiagName(), idleMs);
                            }
                            // Picks up clients timed out above and clients marked Disconnected
                            // elsewhere, such as by DisconnectClient or a failed subscriber add.
                            if (dataPair.ClientStatus == ClientConnectionStatus.Disconnected ||
                                dataPair.ClientStatus == ClientConnectionStatus.Disconnected)
                            {
                                // A client that went through DisconnectClient has already lost its
                                // subscriber and sent a notification, so it is only closed and
                                // removed here, with no second notification.
                                bool removed = false;
                                // Nested lock. connectionsLock is already held, so the order is
                                // connectionsLock then subscribers.
                                lock (subscribers)
                                {
                                    if (subscribers.ContainsKey(dataPair.InstanceId))
                                    {
                                        RemoveServiceAndAssignerSubscriberInfo(dataPair, "CheckConnectedClients");
                                        removed = true;
                                    }
                                }
                                // Every disconnected client gets its channel closed and its
                                // connection entry removed, whether or not it still had a
                                // subscriber.
                                CloseChannel(dataPair);
                                RemoveConnection(dataPair);
                                // We only send notifications if the service subscriber has been removed
                                if (removed)
                                {
                                    // Only control surface endpoints get a status message, which
                                    // names the client's machine.
                                    if (dataPair.EndpointType == ComponentType.ControlSurface)
                                    {
                                        assignerLib.SendStatusMessage(new WarningMsgEventArgs(
                                                 $"Disconnecting {dataPair.EndpointMachineName} client",
                                                 MsgAssignerArgs.StatusMessageDuration.Long));
                                    }
                                    CallClientConnectionChange(dataPair);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error,
                                    0,
                                    "CheckConnectedClients: Encountered exception: {0}", e);
                }
            }
        }

        private void CallClientConnectionChange(ClientConnectionData clientData)
        {
            try
            {
                // The copy fixes the client's state at this moment, so handlers that run later on
                // the queue are not affected by changes to the live record.
                var localData = new ClientConnectionData(clientData);
                connectionChangeQueue.EnqueueTask(
                    () => this.ConnectionChangedAction(new ConnectionEventArgs(localData)));
            }
            catch (Exception exc)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "CallClientConnectionChange encountered exception: {0}", exc);
            }
        }

        private void ConnectionChangedAction(ConnectionEventArgs e)
        {
            trace.TraceEvent(TraceEventType.Information,
                            0,
                            "ConnectionChangedAction with {0}:{1}", e.Connection.DiagName(),
                            e.Connection is ClientConnectionData ? ((ClientConnectionData)e.Connection).ClientStatus.ToString() : "Not client connection data!");
            // The field is read once for the null check and the call, so a handler removed at the
            // same moment cannot cause a null call.
            connectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Gets the timeout (in milliseconds) used by the the timer task which prunes clients that have not made contact.
        /// </summary>
        /// <value> The timeout (in milliseconds) used by the the timer task which prunes
        /// clients that have not made contact for services to send messages to them.
        /// </value>
        private int ClientTimeoutMs => clientTimeoutMs == default(int) ? DefaultClientTimeoutMs : clientTimeoutMs;

        private void SubscribeToLanAdapterSettings(ComponentType componentType)
        {
            AdapterConfig adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.Lan);
            // Without a LAN adapter config no handler is attached, and the MAC address keeps its
            // initial value for the object's lifetime.
            if (adapterConfig != null)
            {
                adapterConfig.HwSettingsChanged += LanAdapterHwSettingsChanged;
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "No LAN adapter data found for server {0}", componentType);
            }
        }

        private void LanAdapterHwSettingsChanged(object sender, HwSettingsChangeEventArgs newHwSettings)
        {
            string macAddr = newHwSettings.NewHwSettings.MacAddress;
            // A null or empty address marks the MAC invalid and puts back the same fixed string
            // the constructor used.
            serverData.ServerMacAddressValid = !string.IsNullOrEmpty(macAddr);
            serverData.ServerMacAddress = serverData.ServerMacAddressValid
                                               ? macAddr
                                               : "00bad0add000";
        }

        /// <summary>
        /// Sends the message to all servers (to all subscribers) other than the server which sent it.
        /// </summary>
        /// <param name="mess">
        /// The message to send.
        /// </param>
        public void AllReturnMessage(string mess)
        {
            // Calls each subscriber in the GetSubscribers snapshot in turn, on the calling thread;
            // no sender is excluded here. A failed call is logged and aborts that subscriber's
            // channel, and the loop moves on.
            try
            {
                foreach (var subscriberInfo in GetSubscribers())
                {
                    try
                    {
                        subscriberInfo.Context.GetCallbackChannel<IAssignerServiceCallback>().ReturnMessage(mess);
                    }
                    catch (Exception e)
                    {
                        trace.TraceEvent(TraceEventType.Error,
                                        0,
                                        "AllReturnMessage failed when calling {0}.", subscriberInfo);
                        trace.TraceEvent(TraceEventType.Verbose,
                                        0,
                                        "Error {0}", e);
                        subscriberInfo.AbortChannel();
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only if taking the snapshot fails, since each call in the loop has its
                // own catch.
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "Failed to return message to all subscribers.");
                trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "Error {0}", e);
            }
        }

        /// <summary>
        /// Send a message to all subscribers about a new function.
        /// </summary>
        /// <param name="functionId">
        /// Struct containing information about new function.
        /// </param>
        public void AllBatchReturnNewFunctionAdded(FunctionId functionId)
        {
            try
            {
                // Any exception escaping ReturnNewFunctionAdded ends the loop here, so later
                // subscribers in the snapshot are not called.
                foreach (AssignerServiceSubscriberInfo sub in GetSubscribers())
                {
                    sub.ReturnNewFunctionAdded(functionId);
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "Failed to send information about a newly added function to all subscribers.");
                trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "Error {0}", e);
            }
        }

        public void BatchSpecificReturnProxyDisplay(AssignerServiceSubscriberInfo subscriber, int functionHandle, ref ValueEventArgs e)
        {
            // The same error is logged whether allowDisplay is false or subscriber is null, and e
            // is left unchanged in both cases.
            if (allowDisplay && subscriber != null)
            {
                subscriber.BatchSpecificReturnProxyDisplay(functionHandle, ref e);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "BatchSpecificReturnProxyDisplay: Failed to find subscriber...");
            }
        }

        public void BatchSpecificReturnProxyPrepareAndControlHandle(AssignerServiceSubscriberInfo subscriber, int functionHandle, int controlHandle, ref PrepareEventArgs e)
        {
            // Same rule as BatchSpecificReturnProxyDisplay: it passes through only when display is
            // allowed and a subscriber is given.
            if (allowDisplay && subscriber != null)
            {
                subscriber.BatchSpecificReturnProxyPrepareAndControlHandle(functionHandle, controlHandle, ref e);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "BatchSpecificReturnProxyPrepareAndControlHandle: Failed to find subscriber...");
            }
        }

        /// <summary>
        /// Sends the message to a specific subscriber.
        /// </summary>
        /// <param name="subscriber">
        /// Subscriber to send message to.
        /// </param>
        /// <param name="functionHandle">
        /// Handle/Id of function to call callback for.
        /// </param>
        /// <param name="m">
        /// The parameter for the callback.
        /// </param>
        private void SpecificReturnProxyDisplayMessage(AssignerServiceSubscriberInfo subscriber, int functionHandle, MsgEventArgs m)
        {
            try
            {
                // allowDisplay is checked when the queued task runs, not when it is queued, so
                // turning display off also drops messages that are already waiting.
                if (allowDisplay)
                {
                    // Sends the server's instance ID and the location the client gave at connect
                    // time along with the function handle, so the client can tell which server and
                    // location the message belongs to.
                    subscriber.Context.GetCallbackChannel<IAssignerServiceCallback>().
                        ReturnProxyDisplayMessage(
                        serverData.ServerInstanceId,
                        subscriber.ClientsIdeaOfServerLocation,
                        functionHandle,
                        m);
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "Failed to return message to specific server.");
                trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "Error {0}", e);
                // On any failure the subscriber's channel is aborted, and this message is not
                // retried.
                subscriber.AbortChannel();
            }
        }

        public void BackgroundSpecificReturnProxyDisplayMessage(AssignerServiceSubscriberInfo subscriber, int functionHandle, MsgEventArgs m)
        {
            // Fire-and-forget. Errors are handled inside SpecificReturnProxyDisplayMessage on the queue thread.
            replyQueue.EnqueueTask(
                () => this.SpecificReturnProxyDisplayMessage(subscriber, functionHandle, m));
        }

        /// <summary>
        /// Same as SpecificReturnProxyDisplayMessage, but calls ReturnProxyAllDisplayMessage on the
        /// client.
        /// </summary>
        private void SpecificReturnProxyAllDisplayMessage(AssignerServiceSubscriberInfo subscriber, int functionHandle, MsgEventArgs m)
        {
            try
            {
                if (allowDisplay)
                {
                    subscriber.Context.GetCallbackChannel<IAssignerServiceCallback>().
                        ReturnProxyAllDisplayMessage(
                        serverData.ServerInstanceId,
                        subscriber.ClientsIdeaOfServerLocation,
                        functionHandle,
                        m);
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "Failed to return all message to specific server.");
                trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "Error {0}", e);
                subscriber.AbortChannel();
            }
        }

        public void BackgroundSpecificReturnProxyAllDisplayMessage(AssignerServiceSubscriberInfo subscriber, int functionHandle, MsgEventArgs m)
        {
            // Queued on replyQueue like the other background replies; errors are handled inside
            // the queued method.
            replyQueue.EnqueueTask(
                () => this.SpecificReturnProxyAllDisplayMessage(subscriber, functionHandle, m));
        }

        private void SpecificPleaseResynchronise(AssignerServiceSubscriberInfo subscriber)
        {
            // Catch exceptions as otherwise a fault occurring in the context channel
            // will cause an exception which will cause the client to stop
            // trying to send message.
            try
            {
                // Unlike the display messages, this is sent whether or not allowDisplay is set.
                subscriber.Context.GetCallbackChannel<IAssignerServiceCallback>().
                    PleaseResynchronise(serverData.ServerInstanceId, subscriber.ClientsIdeaOfServerLocation);
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "Failed to as server to please resynchronise.");
                trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "Error {0}", e);
                subscriber.AbortChannel();
            }
        }

        public void BackgroundSpecificPleaseResynchronise(AssignerServiceSubscriberInfo subscriber)
        {
            // Queued on replyQueue; the caller does not wait for the callback to complete.
            replyQueue.EnqueueTask(
                () => this.SpecificPleaseResynchronise(subscriber));
        }

        private void StartClientChecker()
        {
            // A background thread, so it does not keep the process alive at exit; it runs below
            // normal priority because it only does periodic housekeeping.
            var jobThread = new Thread(CheckConnectedClients)
                            {
                                Name = "Assigner Service Client Checker",
                                Priority = ThreadPriority.BelowNormal,
                                IsBackground = true
                            };
            ThreadManager.Add(jobThread);
            jobThread.Start();
        }

        #endregion NonPublic

        #region AssignerServiceCmdInterp

        public int AssignerServiceVersion()
        {
            return ServiceVersion;
        }

        /// <summary>
        /// Create a multi-level command processor for Assigner Service
        /// </summary>
        private void RegisterCommands()
        {
            // Builds a SERVice level with five commands and attaches it under the ASSigner level,
            // which is found or created on the shared Interp. Timeout is the only command with a
            // mandatory argument.
            var serviceLevel = new CmdLevel("SERVice", "Assigenr Service diagnostics");
            serviceLevel.AddCmd(new Cmd("Subscribers", "List all subscribers", ListSubscribers));
            serviceLevel.AddCmd(new Cmd("Allow", "[t/f] Set/show sending of display info on/off", AllowDisplay));
            serviceLevel.AddCmd(new Cmd("COnnections", "List all connections", ListConnections));
            serviceLevel.AddCmd(new Cmd("SEndmessage", "<message> Send a diagnostic text message to all clients", SendDiagnosticMessage));
            serviceLevel.AddCmd(new Cmd("Timeout", "<timeout secs> Set clients' timeout period in seconds", SetTimeout, new MandatoryArgument("timeoutsec", "Client disconnect timeout in seconds")));
            Singleton<Interp>.Instance.FindOrAddLevel("ASSigner").AddCmd(serviceLevel);
        }

        /// <summary>
        /// Prints to the console; serverData is printed after the counts, with two more spaces of
        /// indent.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Server (our) InstanceID [{1}]", preamble, ServerInstanceId);
            Console.WriteLine("{0}Allow Display [{1}]", preamble, allowDisplay);
            // Reads subscribers.Count without its lock, so the figure is only a snapshot.
            Console.WriteLine("{0}Number of subscribers this server has connceted [{1}]", preamble, subscribers.Count);
            Console.WriteLine("{0}Server data:", preamble);
            serverData.Show(preamble + "  ");
        }

        private void ListSubscribers()
        {
            Console.WriteLine("Listing all subscribers:");
            foreach (var subscriberInfo in GetSubscribers())
            {
                Console.WriteLine("{0}", subscriberInfo);
            }
        }

        /// <summary>
        /// Lists the clients.
        /// </summary>
        private void ListConnections()
        {
            Console.WriteLine("Client Connections:");
            // Works from a list copy, then looks up each subscriber separately, so a client
            // changing between the two steps may show mixed data.
            var clients = GetClientList();
            int index = 0;
            foreach (var clientData in clients)
            {
                var subInfo = GetSubscriber(clientData.InstanceId);
                int idleTicks;
                if (subInfo != null)
                {
                    // Same idle rule as the checker: the subscriber's last update if one exists,
                    // otherwise the connection's contact time; the value is printed in
                    // milliseconds under the label Ticks.
                    idleTicks = Environment.TickCount - subInfo.LastUpdateTicks;
                }
                else
                {
                    idleTicks = Environment.TickCount - clientData.ContactTickCount;
                }
                Console.WriteLine("{0}:{1} ID={2} Name={3} Status={4} Ticks={5} Chan={6}",
                                  (index++), clientData.EndpointType, clientData.InstanceId, clientData.EndpointMachineName,
                                  clientData.ClientStatus, idleTicks, clientData.Channel == null ? "null" : clientData.Channel.State.ToString());
            }
        }


        /// <summary>
        /// Sets the indicator that allows sending of messages for display to clients.
        /// </summary>
        private void AllowDisplay()
        {
            // With no argument the current value is only shown; otherwise it is parsed as a
            // boolean. The flag is written here and read by queue threads without a lock.
            if (!Singleton<Interp>.Instance.EndOfLine())
            {
                allowDisplay = Singleton<Interp>.Instance.GetBoolean();
            }
            Console.WriteLine("Allow display is set to {0}", allowDisplay);
        }

        private IEnumerable<ClientConnectionData> GetClientList()
        {
            List<ClientConnectionData> clients;
            lock (connectionsLock)
            {
                // Copies the values under connectionsLock so ListConnections can loop over them
                // without holding it.
                clients = (from client in clientConnections.Values select client).ToList();
            }
            return clients;
        }

        /// <summary>
        /// Sends the diagnostic message.
        /// </summary>
        private void SendDiagnosticMessage()
        {
            // The rest of the console line is sent as is, with an empty line giving an empty
            // message, and the call runs synchronously on the console thread.
            string diagText = Singleton<Interp>.Instance.RestOfLine();
            AllReturnMessage(diagText);
        }

        /// <summary>
        /// Handles the commands issued with the ASSigner level prompt.
        /// </summary>
        /// <param name="cval">
        /// List of user argument values.
        /// </param>
        private void SetTimeout(UserArgumentValues cval)
        {
            int timeoutSecs;
            // If the argument cannot be read as an integer, nothing is changed and nothing is
            // printed.
            if (cval.GetInt32ValueForArgument("timeoutsec", out timeoutSecs))
            {
                // Values under 5 s are refused, which also keeps zero out, so once set the timeout
                // cannot return to the default through this command.
                if (timeoutSecs < 5)
                {
                    Console.WriteLine("Timeout is too short, I'm not setting it to that.");
                    return;
                }
                Console.WriteLine("Setting disconnect timeout to {0} secs)", timeoutSecs);
                // For example, 30 is stored as 30000 ms, and ClientTimeoutMs uses it from the
                // checker's next pass.
                clientTimeoutMs = timeoutSecs * 1000;
            }
        }

        /// <summary>
        /// Checks excessive time taken and warns (DEBUG).
        /// </summary>
        /// <param name="method">
        /// method name
        /// </param>
        /// <param name="startTicks">
        /// time of starting of method
        /// </param>
        /// <param name="maxElaspsMs">
        /// how long is too long
        /// </param>
        private void CheckOperationTime(string method, int startTicks, int maxElaspsMs = FastOperationMs)
        {
            // Outside development mode nothing is measured or logged.
            if (ProcessUtil.IsInDevelopmentMode)
            {
                // For example, a start of 1000 and a current value of 1150 give 150 ms, which
                // passes UpdateSubscription's 100 ms limit and logs a warning.
                int totMs = Environment.TickCount - startTicks;
                if (totMs > maxElaspsMs)
                {
                    trace.TraceEvent(TraceEventType.Warning,
                                    0,
                                    "IAssigner service operation \"{0}\" took too long ({1}ms)", method, totMs);
                }
            }
        }

        /// <summary>
        /// True only when a subscriber exists for the ID. Stamping LastUpdateTicks is what counts
        /// as client contact for the checker's timeout. Exceptions are logged and give false, so
        /// callers treat them like an unknown client.
        /// </summary>
        private bool CheckSubscriberExistsAndUpdateTicks(int instanceID)
        {
            int startTicks = Environment.TickCount;
            bool rc = false;
            try
            {
                AssignerServiceSubscriberInfo subscriberInfo = GetSubscriber(instanceID);
                if (subscriberInfo != null)
                {
                    subscriberInfo.LastUpdateTicks = Environment.TickCount;
                    rc = true;
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "CheckSubscriberExistsAndUpdateTicks: Exception: {0}", e);
            }
            finally
            {
                CheckOperationTime("CheckSubscriberExistsAndUpdateTicks", startTicks);
            }
            return rc;
        }

        private ClientConnectionData ConnectClient(ClientSubscriptionRequestArgs callArgs)
        {
            // A random ID. In the rare case it matches a live client, that client is disconnected
            // first, so the clientConnections.Add in AddConnection does not throw.
            int newClientInstanceID = NextInstanceId();
            if (GetClientData(newClientInstanceID) != null)
            {
                trace.TraceEvent(TraceEventType.Error,
                                0,
                                "ConnectClient: There is already a client with instance ID {0} - removing...", newClientInstanceID);
                DisconnectClient(newClientInstanceID, "Client is connecting with same ID!");
            }
            var client = AddNewClient(callArgs.ClientDetails, newClientInstanceID);
            AddServiceAndAssignerSubscriber(client, callArgs.ServerLocationFromClient, "ConnectClient");
            // Set only after the subscriber step, just before the connect notification is queued,
            // so the notification reports ConnectedOk.
            client.ClientStatus = ClientConnectionStatus.ConnectedOk;
            CallClientConnectionChange(client);
            return client;
        }

        /// <summary>
        /// Unknown IDs are ignored without logging. A known client loses its subscriber, is marked
        /// Disconnected and gets a notification; its channel and connection entry stay until the
        /// checker removes them.
        /// </summary>
        private void DisconnectClient(int clientInstanceId, string reason)
        {
            ClientConnectionData clientData = GetClientData(clientInstanceId);
            if (clientData != null)
            {
                trace.TraceEvent(TraceEventType.Information,
                                0,
                                "DisconnectClient: Disconnect client with ID {0} because \"{1}\"", clientInstanceId, reason);
                // The subscribers lock is taken here, and again inside
                // RemoveServiceAndAssignerSubscriberInfo, which re-enters it; when called from
                // UpdateSubscription, connectionsLock is already held, keeping the lock order.
                lock (subscribers)
                {
                    if (subscribers.ContainsKey(clientData.InstanceId))
                    {
                        RemoveServiceAndAssignerSubscriberInfo(clientData, "DisconnectClient");
                    }
                }
                clientData.ClientStatus = ClientConnectionStatus.Disconnected;
                CallClientConnectionChange(clientData);
            }
        }
        #endregion AssignerServiceCmdInterp
    }
}
