/*
 * Tracks which control and monitoring messages a client receives, and changes them through two
 * delegates supplied at construction. Each public request method first checks the recorded state,
 * and it logs and drops a request that would change nothing. Otherwise it attaches a callback and
 * queues the delegate call with EnqueueClientRequestWork. The recorded state changes only inside
 * those callbacks after a successful request, and a failed request is queued again with the retry
 * flag set. JoinMemory re-queues an enabling request for every setting currently recorded as
 * active. Each direction's channel list is locked on its own for every read and write.
 */
using DanteFacade.ConMon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// Encapsulates all the communication messaging configuration for the Router.
    /// </summary>
    public sealed class ClientMessagingConfiguration : ClientComponent
    {
        internal delegate void ViewOptions(ValueRequest<bool> request);
        internal delegate void OptionsAttribute(MonitoringMessageRequest request);
        /// <summary>
        /// These handlers are cleared on dispose, so work queued afterwards would find them null.
        /// </summary>
        private ViewOptions receiveControlMessagesHandler;
        private OptionsAttribute receiveMonitoringMessagesHandler;

        /// <summary>
        /// This is set only by ReceiveControlMessagesRequestCallback after success, so it reflects
        /// confirmed state rather than pending requests.
        /// </summary>
        private bool receivingControlMessages;
        /// <summary>
        /// The dictionary holds entries only for Inbound and Outbound, so GetMonitoringChannels
        /// throws KeyNotFoundException for any other direction. Entries are never added or removed
        /// after construction; only the lists change, which is why the lists are the lock objects.
        /// </summary>
        private readonly Dictionary<ChannelDirection, List<ChannelType>> monitoringChannelsByDirection =
            new[]
            {
                ChannelDirection.Inbound,
                ChannelDirection.Outbound
            }.ToDictionary(direction => direction, direction => new List<ChannelType>());

        internal ClientMessagingConfiguration(Client client, ViewOptions receiveControlMessages, OptionsAttribute receiveMonitoringMessages) : base(client)
        {
            receiveControlMessagesHandler = receiveControlMessages;
            receiveMonitoringMessagesHandler = receiveMonitoringMessages;
        }

        /// <summary>
        /// Gets a value indicating whether the client is 
        /// configured to receive control messages.
        /// </summary>
        public bool ReceivingControlMessages
        {
            get
            {
                return receivingControlMessages;
            }

            private set
            {
                receivingControlMessages = value;
            }
        }

        /// <summary>
        /// Gets all the channels configured for receiving 
        /// inbound monitoring messages.
        /// </summary>
        public ChannelType[] InboundMonitoringChannels
        {
            get
            {
                // The copy is taken under the same lock the callbacks use, so the caller gets a
                // consistent snapshot that later changes do not affect.
                var monitoringChannels = GetMonitoringChannels(ChannelDirection.Inbound);
                lock (monitoringChannels)
                {
                    return monitoringChannels.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets all the channels configured for receiving 
        /// outbound monitoring messages.
        /// </summary>
        public ChannelType[] OutboundMonitoringChannels
        {
            get
            {
                var monitoringChannels = GetMonitoringChannels(ChannelDirection.Outbound);
                lock (monitoringChannels)
                {
                    return monitoringChannels.ToArray();
                }
            }
        }

        private List<ChannelType> GetMonitoringChannels(ChannelDirection direction) => monitoringChannelsByDirection[direction];
    
        /// <summary>
        /// Requests to configure the client to receive control messages.
        /// </summary>
        /// <param name="request">
        /// Request object for receiving control messages.
        /// </param>
        public void RequestReceiveControlMessages(ValueRequest<bool> request)
        {
            // The comparison uses only the confirmed value, so a request still waiting in the
            // queue is not taken into account.
            if (request.Value == ReceivingControlMessages)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "{0} is already configured to receive control messages.", Client.Name);
                return;
            }

            // The callback is added with +=, so a callback the caller already attached still runs
            // alongside it.
            request.Callback += ReceiveControlMessagesRequestCallback;

            // The handler runs later on the client work queue, not on the caller's thread. The
            // retry paths pass true here, while new requests pass false.
            EnqueueClientRequestWork(() => receiveControlMessagesHandler(request), false, nameof(RequestReceiveControlMessages));

        }

        /// <summary>
        /// Requests to configure the client to receive monitoring messages.
        /// </summary>
        /// <param name="request">
        /// Request object for receiving monitoring messages.
        /// </param>
        public void RequestReceiveMonitoringMessages(MonitoringMessageRequest request)
        {
            // Status true asks to add the channel and false asks to remove it. Adding a channel
            // already present or removing one that is absent is logged and dropped.
            var direction = request.Direction;
            var monitoringMessages = GetMonitoringChannels(direction);
            lock (monitoringMessages)
            {
                var channel = request.Channel;
                if (request.Status)
                {
                    if (monitoringMessages.Contains(channel))
                    {
                        TraceSource.TraceEvent(TraceEventType.Warning, 0, "{0} is already configured to receive {1} monitoring messages on the {2} channel.", ClientName, direction, channel);
                        return;
                    }
                }
                else if (!monitoringMessages.Contains(channel))
                {
                    TraceSource.TraceEvent(TraceEventType.Warning, 0, "{0} is not configured to receive {1} monitoring messages on the {2} channel.", ClientName, direction, channel);
                    return;
                }
            }
            
            // The lock is released before queueing, and the list is only updated later in the
            // callback.
            request.Callback += ReceiveMonitoringMessagesRequestCallback;

            EnqueueClientRequestWork(() => receiveMonitoringMessagesHandler(request), false, nameof(RequestReceiveMonitoringMessages));
        }

        /// <summary>
        /// Replays the recorded state as enabling requests only; a false control setting or an
        /// empty channel list queues nothing. For example, with control enabled, Inbound holding
        /// two channels and Outbound empty, three requests are queued.
        /// </summary>
        internal void JoinMemory()
        {
            if (ReceivingControlMessages)
            {
                var ReceiveControlMessagesRequest = new ValueRequest<bool>(true)
                                                        {
                                                            Callback = ReceiveControlMessagesRequestCallback
                                                        };
                EnqueueClientRequestWork(() => receiveControlMessagesHandler(ReceiveControlMessagesRequest), false, "Reapply");
            }

            foreach (var pair in monitoringChannelsByDirection)
            {
                var monitoringMessages = pair.Value;
                // Holding the lock stops the callbacks from changing the list while it is being
                // enumerated.
                lock (monitoringMessages)
                {
                    foreach (var channel in monitoringMessages)
                    {
                        // A new request is created on each pass, so each queued lambda captures
                        // its own request object.
                        var request = new MonitoringMessageRequest(channel, pair.Key, true)
                                          {
                                              Callback = ReceiveMonitoringMessagesRequestCallback
                                          };
                        EnqueueClientRequestWork(() => receiveMonitoringMessagesHandler(request), false, "Reapply");
                    }
                }
            }
        }

        /// <summary>
        /// On failure the same request is queued again with its callback still attached, so it
        /// keeps retrying until it succeeds; this code sets no retry limit.
        /// </summary>
        private void ReceiveControlMessagesRequestCallback(ValueRequest<bool> request)
        {
            if (request.WasSuccessful)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Successfully configured control messages ({0})", request.Value);
                ReceivingControlMessages = request.Value;
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to configure control messages ({0}) with {1}. Retrying.", request.Value, request.ErrorString);
                EnqueueClientRequestWork(() => receiveControlMessagesHandler(request), true, "ReceiveControlMessagesRequestCallback");
            }
        }

        private void ReceiveMonitoringMessagesRequestCallback(MonitoringMessageRequest request)
        {
            if (request.WasSuccessful)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Successfully configured monitoring messages ({0} {1} {2})", request.Channel, request.Direction, request.Status);
                var monitoringMessages = GetMonitoringChannels(request.Direction);
                lock (monitoringMessages)
                {
                    var channel = request.Channel;
                    // Adding checks Contains first so a channel is never listed twice; Remove does
                    // nothing if the channel is already absent.
                    if (request.Status)
                    {
                        if (!monitoringMessages.Contains(channel))
                            monitoringMessages.Add(channel);

                    }
                    else
                    {
                        monitoringMessages.Remove(channel);
                    }
                }
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to configure monitoring messages ({0} {1} {2}) with {3}. Retrying.", request.Channel, request.Direction, request.Status, request.ErrorString);
                EnqueueClientRequestWork(() => receiveMonitoringMessagesHandler(request), true, "ReceiveMonitoringMessagesRequestCallback");
            }
        }
        /// <summary>
        /// The finally block makes sure the base class is disposed even if clearing the handlers
        /// fails.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    receiveControlMessagesHandler = null;
                    receiveMonitoringMessagesHandler = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
