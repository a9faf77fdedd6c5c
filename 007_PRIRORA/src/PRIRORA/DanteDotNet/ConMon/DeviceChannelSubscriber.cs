/*
 * Keeps a local list of channel subscriptions made through one Client and keeps it in step with
 * the client's replies. Subscribe and Unsubscribe send requests with response handlers attached.
 * Those handlers retry failed requests up to a fixed attempt count, and on success they fetch the
 * client's subscription object and add, replace or remove it in the list. Invalidate marks every
 * listed entry invalid, and Revert then sends a fresh request for each entry still invalid, so
 * Invalidate is called first. Changes the client reports are merged through
 * ProcessSubscriptionChanges, which raises an event for each one, and the list is guarded by
 * locking on itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.ConMon
{
    public sealed class DeviceChannelSubscriber
    {
        /// <summary>
        /// A failed request is resubmitted only while its ResponseCount is below this value.
        /// </summary>
        private const uint maxSubscribeAttempts = 10u;
        private readonly Client client;
        private readonly List<ClientSubscription> subscriptions = new List<ClientSubscription>();

        internal DeviceChannelSubscriber( Client client) => this.client = client;

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource( nameof( DeviceChannelSubscriber), SourceLevels.Information);
        private Client Client                           => client;
        /// <summary>
        /// Compares the client's current subscription count with its maximum; Subscribe refuses new
        /// requests when the two are equal.
        /// </summary>
        private bool  MaxSubscriptionsReached           => Client.NumSubscriptions == Client.MaxSubscriptions;
        public  ushort MaxSubscriptions                 => Client.MaxSubscriptions;
        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while response handlers
        /// change the list.
        /// </summary>
        public  ClientSubscription[] AllSubscriptions { get { lock( subscriptions) return subscriptions.ToArray(); } }

        /// <summary>
        /// Returns false without sending anything when the client is at its limit; otherwise it
        /// submits the request and returns true before any reply arrives, so true means sent, not
        /// subscribed.
        /// </summary>
        public bool Subscribe( SubscriptionRequest request)
        {
            PriroraAssert.Assert( request != null);

            traceSource.TraceEvent( TraceEventType.Verbose, 0, "Subscribe({0})", request);

            if( MaxSubscriptionsReached)
            {
                traceSource.TraceEvent( TraceEventType.Error, 0, "Subscribe({0}): already reached maximum number of subscriptions.", request);
                return false;
            }

            // The handler is attached before sending, so the reply is routed to the code that
            // retries the request or records the subscription.
            request.Callback += ProcessSubscribeResponse;

            // The first submission passes false here; the retry paths pass true for the same
            // argument.
            Client.RequestSubscribe( request, false);
            return true;
        }

        /// <summary>
        /// Always returns true and checks no local entry first; the outcome arrives later through
        /// ProcessUnsubscribeResponse.
        /// </summary>
        public bool Unsubscribe( SubscriptionRequest request)
        {
            PriroraAssert.Assert( request != null);

            traceSource.TraceEvent( TraceEventType.Verbose, 0, "Unsubscribe({0})", request);

            request.Callback += ProcessUnsubscribeResponse;

            Client.RequestUnsubscribe( request, false);
            return true;
        }

        /// <summary>
        /// Builds a new request from the channel and device name of each invalid entry and passes
        /// it to Subscribe, which re-adds the entry on success. The ToArray copy is taken before
        /// any Subscribe call, so list changes during the loop cannot break enumeration. If the
        /// client is at its limit, Subscribe returns false and that entry stays invalid.
        /// </summary>
        internal void Revert()
        {
            traceSource.TraceEvent( TraceEventType.Verbose, 0, "Remaking invalidated subscriptions.");

            lock( subscriptions)
                foreach( SubscriptionRequest invalidSub in subscriptions.Where( x => !x.IsValid).ToArray().Select( x => new SubscriptionRequest( x.Channel, x.DeviceName)))
                    Subscribe( invalidSub);
        }

        /// <summary>
        /// Entries are marked invalid but kept in the list, so Revert can later find them and make
        /// them again.
        /// </summary>
        internal void Invalidate()
        {
            traceSource.TraceEvent( TraceEventType.Verbose, 0, "Invalidating subscriptions.");

            lock( subscriptions)
                foreach( ClientSubscription sub in subscriptions)
                    sub.Invalidate();
        }

        /// <summary>
        /// Each reported subscription replaces a matching entry in place or is appended, and the
        /// event is then raised outside the list lock.
        /// </summary>
        internal void ProcessSubscriptionChanges( ClientSubscription[] newSubscriptions)
        {
            foreach( ClientSubscription sub in newSubscriptions)
            {
                AddOrReplaceSubscription( sub);
                SubscriptionStatusChanged?.Invoke( this, new ClientSubscriptionEventArgs( sub));
            }
        }

        /// <summary>
        /// Raised for each subscription whose status the client reports changed.
        /// </summary>
        public event EventHandler<ClientSubscriptionEventArgs> SubscriptionStatusChanged;

        /// <summary>
        /// On success, it fetches the client's own subscription object for the request's channel
        /// and device and stores it. On failure, it resets and resubmits the same request object,
        /// and this handler stays attached, so the next reply returns here. For example, a failed
        /// reply with ResponseCount 9 is resubmitted, while one with ResponseCount 10 is only
        /// logged.
        /// </summary>
        private void ProcessSubscribeResponse( SubscriptionRequest request)
        {
            ChannelType channel    = request.Channel;
            var         deviceName = request.DeviceName;

            if( request.WasSuccessful)
            {
                var subscription = client.GetSubscription( channel, deviceName);
                if( subscription != null)
                {
                    traceSource.TraceEvent( TraceEventType.Verbose, 0, "Successfully subscribed to device channel ({0} {1})", request.DeviceName, request.Channel);
                    // This check runs after the subscription succeeds, so the warning means later
                    // Subscribe calls will be refused.
                    if( MaxSubscriptionsReached) traceSource.TraceEvent( TraceEventType.Warning, 0, "ProcessSubscribeResponse({0}): maximum number of subscriptions has now been reached.", request);
                    AddOrReplaceSubscription( subscription);
                }
                else
                {
                    traceSource.TraceEvent( TraceEventType.Error, 0, "ProcessSubscribeResponse({0}): request succeeded but subscription could not be retrieved.", request);
                }
            }
            else
            {
                if( request.ResponseCount < maxSubscribeAttempts)
                {
                    traceSource.TraceEvent( TraceEventType.Warning, 0, "ProcessSubscribeResponse({0}): request failed ({1}), resubmitting ({2})", request, request.ResultString, request.ResponseCount);

                    request.ResetForResubmission();
                    client.RequestSubscribe( request, true);
                }
                else
                    traceSource.TraceEvent( TraceEventType.Error, 0, "ProcessSubscribeResponse({0}): request failed ({1}), not resubmitting ({2})", request, request.ResultString, request.ResponseCount);
            }
        }

        private void ProcessUnsubscribeResponse( SubscriptionRequest request)
        {
            ChannelType channel    = request.Channel;
            var         deviceName = request.DeviceName;

            if( request.WasSuccessful)
            {
                // The client's object is used only to find the matching local entry through
                // Matches.
                var subscription = client.GetSubscription( channel, deviceName);
                if( subscription != null)
                {
                    traceSource.TraceEvent( TraceEventType.Verbose, 0, "Successfully unsubscribed from device channel ({0} {1})", request.DeviceName, request.Channel);
                    RemoveSubscription( subscription);
                }
                else
                    traceSource.TraceEvent( TraceEventType.Error, 0, "ProcessUnsubscribeResponse({0}): request succeeded but subscription could not be retrieved.", request);
            }
            else
            {
                if( request.ResponseCount < maxSubscribeAttempts)
                {
                    traceSource.TraceEvent( TraceEventType.Warning, 0, "ProcessUnsubscribeResponse({0}): request failed ({1}), resubmitting ({2})", request, request.ResultString, request.ResponseCount);

                    request.ResetForResubmission();
                    client.RequestUnsubscribe( request, true);
                }
                else
                    traceSource.TraceEvent( TraceEventType.Error, 0, "ProcessUnsubscribeResponse({0}): request failed ({1}), not resubmitting ({2})", request, request.ResultString, request.ResponseCount);
            }
        }

        /// <summary>
        /// Finds an entry that Matches the new one. If there is one, the new object takes its index
        /// so list order is kept; otherwise the new object is appended. For example, [A, B, C] with
        /// a new B' becomes [A, B', C].
        /// </summary>
        private void AddOrReplaceSubscription( ClientSubscription sub)
        {
            lock( subscriptions)
            {
                var existing = subscriptions.FirstOrDefault( s => sub.Matches( s));
                if( existing == null)
                {
                    subscriptions.Add( sub);
                }
                else
                {
                    int idx = subscriptions.IndexOf( existing);
                    subscriptions.Remove( existing);
                    subscriptions.Insert( idx, sub);
                }
            }
        }

        /// <summary>
        /// Removes the first matching entry and marks it invalid; when nothing matches, the list is
        /// left unchanged.
        /// </summary>
        private void RemoveSubscription( ClientSubscription subscription)
        {
            lock( subscriptions)
            {
                var existing = subscriptions.FirstOrDefault( s => s.Matches( subscription));
                if( existing != null)
                {
                    subscriptions.Remove( existing);
                    existing.Invalidate();
                }
            }
        }
    }
}
