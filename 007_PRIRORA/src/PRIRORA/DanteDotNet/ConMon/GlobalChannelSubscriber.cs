/*
 * Tracks which channel types are globally subscribed on one Client and resends failed subscribe or
 * unsubscribe requests. GlobalSubscribe and GlobalUnsubscribe attach a response handler to the
 * request and pass it to the Client. The handler changes the local list only when the Client
 * reports success. On failure it resets and resends the same request until its ResponseCount
 * reaches MaxResponseCount. Subscribe replays the list, requesting again each channel the Client
 * does not report as subscribed. The list is read and written only under a lock on itself.
 */
namespace PRIRORA.DanteDotNet.ConMon
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using DanteFacade;
    using DanteFacade.ConMon;
    using Severity;
    using UtilsLib;

    public sealed class GlobalChannelSubscriber
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("GlobalChannelSubscriber", SourceLevels.Information);
        /// <summary>
        /// Example: a failed response with ResponseCount 9 is resent, and one with 10 is logged as
        /// an error and dropped. The count is kept by the request object, not here.
        /// </summary>
        private const uint MaxResponseCount = 10u;
        private readonly Client client;
        /// <summary>
        /// Channels whose subscribe succeeded, with no duplicates; a successful unsubscribe removes
        /// the entry. Subscribe replays this list.
        /// </summary>
        private readonly List<ChannelType> subscriptions = new List<ChannelType>();

        internal GlobalChannelSubscriber(Client client)
        {
            this.client = client;
        }

        private Client Client
        {
            get
            {
                return this.client;
            }
        }

        public ChannelType[] AllSubscriptions
        {
            get
            {
                lock (this.subscriptions)
                {
                    // Returns a copy, so callers can enumerate it without holding the lock.
                    return this.subscriptions.ToArray();
                }
            }
        }

        /// <summary>
        /// Asks the Client directly, which can differ from the local list. Subscribe relies on that
        /// difference to find channels that need requesting again.
        /// </summary>
        public bool IsGloballySubscribedToChannel(ChannelType channelType) => this.Client.IsSubscribed(channelType);

        public void GlobalSubscribe(GlobalSubscriptionRequest request)
        {
            PriroraAssert.Assert(request != null);

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "GlobalSubscribe({0})", request);

            // Intercept the request callback to perform our own error handling.
            request.Callback += this.ProcessGlobalSubscribeResponse;

            // False is passed on a first submission; the response handlers pass true when they
            // resend.
            this.Client.RequestGlobalSubscribe(request, false);
        }

        public void GlobalUnsubscribe(GlobalSubscriptionRequest request)
        {
            PriroraAssert.Assert(request != null);

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "GlobalUnsubscribe({0})", request);

            // Intercept the request callback to perform our own error handling.
            request.Callback += this.ProcessGlobalUnsubscribeResponse;

            // Same flow as GlobalSubscribe, with the unsubscribe response handler attached.
            this.Client.RequestGlobalUnsubscribe(request, false);
        }

        /// <summary>
        /// Requests again every listed channel the Client reports as not subscribed; listed
        /// channels that are still subscribed are left alone.
        /// </summary>
        internal void Subscribe()
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Remaking subscriptions.");

            lock (this.subscriptions)
            {
                // Each channel gets a new request routed through GlobalSubscribe, so the retry
                // handler is attached to it.
                foreach (var channel in this.subscriptions.Where(this.IsNotGloballySubscribed).Select(channelType => new GlobalSubscriptionRequest(channelType)))
                {
                    this.GlobalSubscribe(channel);
                }
            }
        }

        /// <summary>
        /// Processes the global subscription response.
        /// </summary>
        /// <param name="request">
        /// The response.
        /// </param>
        private void ProcessGlobalSubscribeResponse(GlobalSubscriptionRequest request)
        {
            if (request.WasSuccessful)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessGlobalSubscribeResponse({0}): request succeeded", request.Channel);

                lock (this.subscriptions)
                {
                    // Avoids a duplicate entry when a channel that is already listed is subscribed
                    // again, for example by Subscribe.
                    if (!this.subscriptions.Contains(request.Channel))
                    {
                        this.subscriptions.Add(request.Channel);
                    }
                }
            }
            else
            {
                // Failed requests are retried only while the request's own response count is below
                // the limit.
                if (request.ResponseCount < MaxResponseCount)
                {
                    traceSource.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "ProcessGlobalSubscribeResponse({0}): request failed ({1}), resubmitting ({2})",
                        request.Channel,
                        request.ResultString,
                        request.ResponseCount);

                    // The same request object is reset and resent with its callback still
                    // attached, so the next response comes back to this method.
                    request.ResetForResubmission();

                    this.Client.RequestGlobalSubscribe(request, true);
                }
                else
                {
                    traceSource.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "ProcessGlobalSubscribeResponse({0}): request failed ({1}), not resubmitting ({2})",
                        request.Channel,
                        request.ResultString,
                        request.ResponseCount);
                }
            }
        }

        /// <summary>
        /// Processes the global unsubscribe response.
        /// </summary>
        /// <param name="request">
        /// The response.
        /// </param>
        private void ProcessGlobalUnsubscribeResponse(GlobalSubscriptionRequest request)
        {
            if (request.WasSuccessful)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessGlobalUnsubscribeResponse({0}): request succeeded", request.Channel);

                lock (this.subscriptions)
                {
                    // Removing a channel that is not in the list leaves the list unchanged.
                    this.subscriptions.Remove(request.Channel);
                }
            }
            else
            {
                // Uses the same retry limit as subscribing; see MaxResponseCount.
                if (request.ResponseCount < MaxResponseCount)
                {
                    traceSource.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "ProcessGlobalUnsubscribeResponse({0}): request failed ({1}), resubmitting ({2})",
                        request.Channel,
                        request.ResultString,
                        request.ResponseCount);

                    request.ResetForResubmission();

                    this.Client.RequestGlobalUnsubscribe(request, true);
                }
                else
                {
                    traceSource.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "ProcessGlobalUnsubscribeResponse({0}): request failed ({1}), not resubmitting ({2})",
                        request.Channel,
                        request.ResultString,
                        request.ResponseCount);
                }
            }
        }

        /// <summary>
        /// Predicate Subscribe uses to skip channels the Client already reports as subscribed.
        /// </summary>
        private bool IsNotGloballySubscribed(ChannelType channelType) => !this.IsGloballySubscribedToChannel(channelType);
    }
}
