/*
 * Tracks and changes which Dante control and monitoring message registrations a client holds.
 * Public request methods compare the wanted state with the recorded state, attach a callback and
 * pass the request to the Client. The recorded state changes only in those callbacks, once Dante
 * reports success. Failed requests are reset and resubmitted by the callbacks until their response
 * count reaches the limit. RegisterChannels replays every recorded registration, so the flag and
 * lists describe what should be active rather than what was merely requested.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>A ChannelRegistrar handles the registration of Dante monitoring channels.</summary>
    public sealed class ChannelRegistrar
    {
        /// <summary>
        /// Resubmission stops once a failed request's ResponseCount reaches this value; e.g. a
        /// failure with ResponseCount 9 is resubmitted, and one with 10 is only logged.
        /// </summary>
        private const uint MaxResubmissions = 10;
        private readonly Client client;
        /// <summary>
        /// Set only by ReceiveControlMessagesRequestCallback after a successful request, so it lags
        /// behind any request still in flight.
        /// </summary>
        private bool receivingControlMessages;
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ChannelRegistrar", SourceLevels.Information);
        /// <summary>
        /// One list per direction, created up front for Inbound and Outbound only; each list is
        /// also the lock object guarding its contents, and it holds a channel only after Dante has
        /// confirmed that channel's registration.
        /// </summary>
        private readonly Dictionary<ChannelDirection, List<ChannelType>> monitoringChannels  =
            new[] { ChannelDirection.Inbound, ChannelDirection.Outbound }.ToDictionary(direction => direction, direction => new List<ChannelType>());

        internal ChannelRegistrar(Client client)
        {
            this.client = client;
        }

        private Client Client
        {
            get { return client; }
        }

        /// <summary>True if receiving control messages, false otherwise.</summary>
        public bool ReceivingControlMessages
        {
            get { return receivingControlMessages; }
            private set
            {
                receivingControlMessages = value;
            }
        }

        /// <summary>List of ChannelTypes registered for inbound monitoring.</summary>
        public ChannelType[] InboundMonitoringChannels
        {
            get
            {
                // A copy is taken under the list's lock, so callers get a snapshot that later
                // callbacks cannot change underneath them.
                var list = GetChannelList(ChannelDirection.Inbound);
                lock (list)
                {
                    return list.ToArray();
                }
            }
        }

        /// <summary>List of ChannelTypes registered for outbound monitoring.</summary>
        public ChannelType[] OutboundMonitoringChannels
        {
            get
            {
                var list = GetChannelList(ChannelDirection.Outbound);
                lock (list)
                {
                    return list.ToArray();
                }
            }
        }


        private List<ChannelType> GetChannelList(ChannelDirection direction)
        {
            // Directions other than Inbound and Outbound have no entry, so the dictionary indexer
            // throws KeyNotFoundException for them.
            return monitoringChannels[direction];
        }

        /// <summary>
        /// Uses request to ask Dante to enable/disable reception of control messages.
        /// </summary>
        /// <param name="request">The Receive Control Messages request.</param>
        public void RequestReceiveControlMessages(ValueRequest<bool> request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, 
                "RequestReceiveControlMessages({0})", request);

            // Compared with the confirmed flag; a request that matches it is dropped with a
            // warning and is never submitted, so its callback is not invoked here.
            if (request.Value == ReceivingControlMessages)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, 
                    "{0} is already configured to receive control messages.", Client.Name);
                return;
            }

            // Added with +=, so any callback the caller already set is kept alongside this one,
            // which records the confirmed state or resubmits on failure.
            request.Callback += ReceiveControlMessagesRequestCallback;
            Client.RequestRegisterForControlMessages(request, false);
        }

        /// <summary>
        /// Uses request to ask Dante to register/deregister for Dante monitoring messages.
        /// </summary>
        /// <param name="request">The Receive Monitoring Messages request.</param>
        public void RequestReceiveMonitoringMessages(MonitoringMessageRequest request)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, 
                "RequestReceiveMonitoringMessages({0})", request);

            ChannelDirection direction = request.Direction;
            List<ChannelType> list = GetChannelList(direction);
            lock (list)
            {
                ChannelType channel = request.Channel;
                if (request.Status)
                {
                    if (list.Contains(channel))
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0, 
                            "Already configured to receive {0} monitoring messages on the {1} channel.", 
                            direction, channel);
                        return;
                    }
                }
                else
                {
                    if (!list.Contains(channel))
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0, 
                            "Not configured to receive {0} monitoring messages on the {1} channel.", 
                            direction, channel);
                        return;
                    }
                }
            }

            // The lock is released before submitting, and the list changes only in the callback
            // once Dante reports success.
            request.Callback += ReceiveMonitoringMessagesRequestCallback;
            Client.RequestRegisterForMonitoringMessages(request, false);
        }

        /// <summary>
        /// Re-sends each recorded registration as a fresh enable request, rebuilding Dante-side
        /// state from the local flag and lists; requests that were never confirmed are not
        /// included.
        /// </summary>
        internal void RegisterChannels()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "RemakeRegistrations");

            if (ReceivingControlMessages)
            {
                var request = new ValueRequest<bool>(true)
                    {
                        Callback = ReceiveControlMessagesRequestCallback
                    };
                Client.RequestRegisterForControlMessages(request, false);
            }

            foreach (var listEntry in monitoringChannels)
            {
                var channelTypeList = listEntry.Value;

                // Held while building and submitting the requests so the list cannot change during
                // enumeration.
                lock (channelTypeList)
                {
                    foreach (ChannelType channelType in channelTypeList)
                    {
                        var monitoringMessageRequest = new MonitoringMessageRequest(channelType, listEntry.Key, true)
                            {
                                Callback = ReceiveMonitoringMessagesRequestCallback
                            };
                        Client.RequestRegisterForMonitoringMessages(monitoringMessageRequest, false);
                    }
                }
            }
        }

        /// <summary>
        /// Only a success changes ReceivingControlMessages, setting it to the requested value; a
        /// failure is retried with the same request object after ResetForResubmission.
        /// </summary>
        private void ReceiveControlMessagesRequestCallback(ValueRequest<bool> request)
        {
            if (request.WasSuccessful)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, 
                    "Successfully registered for control messages ({0})", request.Value);
                ReceivingControlMessages = request.Value;
            }
            else if (request.ResponseCount < MaxResubmissions)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, 
                    "ReceiveControlMessagesRequestCallback({0}): request failed ({1}), resubmitting ({2})",
                    request.Value, request.ResultString, request.ResponseCount);
                request.ResetForResubmission();
                // The second argument is true here, unlike the initial submissions, which pass
                // false.
                Client.RequestRegisterForControlMessages(request, true);
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "ReceiveControlMessagesRequestCallback({0}): request failed ({1}), not resubmitting ({2})",
                    request.Value, request.ResultString, request.ResponseCount);
            }
        }

        /// <summary>
        /// On success, applies the request to the direction's list: an enable adds the channel if
        /// it is absent and a disable removes it. Failures follow the same retry limit as control
        /// messages.
        /// </summary>
        private void ReceiveMonitoringMessagesRequestCallback(MonitoringMessageRequest request)
        {
            if (request.WasSuccessful)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, 
                    "Successfully registered for monitoring messages ({0} {1} {2})", request.Channel, 
                    request.Direction, request.Status);

                List<ChannelType> list = GetChannelList(request.Direction);
                lock (list)
                {
                    ChannelType channel = request.Channel;
                    if (request.Status)
                    {
                        // Guards against duplicates, since the check in
                        // RequestReceiveMonitoringMessages happens before sending, so two enables
                        // for one channel can both succeed.
                        if (!list.Contains(channel))
                        {
                            list.Add(channel);
                        }
                    }
                    else
                    {
                        // Remove on an absent channel just returns false, so a disable that
                        // succeeds twice is harmless.
                        list.Remove(channel);
                    }
                }
            }
            else
            {
                if (request.ResponseCount < MaxResubmissions)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, 
                        "ReceiveMonitoringMessagesRequestCallback({0} {1} {2}): request failed ({3}), resubmitting ({4})",
                        request.Channel, request.Direction, request.Status, request.ResultString, request.ResponseCount);

                    request.ResetForResubmission();
                    Client.RequestRegisterForMonitoringMessages(request, true);
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, 
                        "ReceiveMonitoringMessagesRequestCallback({0} {1} {2}): request failed ({3}), not resubmitting ({4})",
                        request.Channel, request.Direction, request.Status, request.ResultString, request.ResponseCount);
                }
            }
        }
    }
}
