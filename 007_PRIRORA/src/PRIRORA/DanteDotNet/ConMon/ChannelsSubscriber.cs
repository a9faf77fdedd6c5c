/*
 * Queues channel subscribe and unsubscribe requests as client work through the base
 * ClientComponent, hands the real requests to a ClientSubscriptionsHandler, and reports the
 * outcomes through three events. Subscribe and Unsubscribe attach a response callback to the
 * request before queueing it. That callback queues a failed request again, or on success looks up
 * the resulting subscription and raises SubscriptionActivated or SubscriptionDeactivated. The
 * constructor registers this object as the handler's ChangeHandler, so the handler reports changes
 * back through ProcessChanges, which raises SubscriptionsChanged. Dispose drops all event
 * subscribers, detaches from the handler and clears the handler field.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// This class provides handling for subscribing to channels that
    /// provide monitoring info.
    /// </summary>
    public sealed class ChannelsSubscriber : ClientComponent, IHandlesClientSubscriptionsChanges
    {
        /// <summary>
        /// The ClientSubscriptionsHandler used to manage channel
        /// subscription requests for this class.
        /// </summary>
        private ClientSubscriptionsHandler m_subscriptionsHandler;

        /// <summary>
        /// A number of events are defined for this class. Each event may
        /// have any number of subscribers.
        /// </summary>
        /// <seealso cref="InvokeSubscriptionActivated"/>
        private EventHandler<ClientSubscriptionEventArgs> m_subscriptionActivated;
        /// <seealso cref="SubscriptionActivated"/>
        /// <seealso cref="InvokeSubscriptionActivated"/>
        public event EventHandler<ClientSubscriptionEventArgs>
            SubscriptionActivated
        {
            // Adds the handler without a lock. It combines the handler into a snapshot of the
            // field, and CompareExchange stores the result only if the field still holds that
            // snapshot. If another thread changed the field in the meantime, the loop retries from
            // the new value, so concurrent adds and removes are not lost.
            add
            {
                EventHandler<ClientSubscriptionEventArgs> prev;
                EventHandler<ClientSubscriptionEventArgs> next = m_subscriptionActivated;
                do
                {
                    prev = next;
                    EventHandler<ClientSubscriptionEventArgs> value2 = (EventHandler<ClientSubscriptionEventArgs>)Delegate.Combine(prev, value);
                    // CompareExchange returns the value the field held before the call; when that
                    // equals prev, the swap took effect and the loop ends.
                    next = System.Threading.Interlocked.CompareExchange(ref m_subscriptionActivated, value2, prev);
                }
                while (next != prev);
            }
            // Mirrors add but uses Delegate.Remove. Removing a handler that is not present leaves
            // the list unchanged, and removing the last handler leaves the field null.
            remove
            {
                EventHandler<ClientSubscriptionEventArgs> prev;
                EventHandler<ClientSubscriptionEventArgs> next = m_subscriptionActivated;
                do
                {
                    prev = next;
                    EventHandler<ClientSubscriptionEventArgs> value2 = (EventHandler<ClientSubscriptionEventArgs>)Delegate.Remove(prev, value);
                    next = System.Threading.Interlocked.CompareExchange(ref m_subscriptionActivated, value2, prev);
                }
                while (next != prev);
            }
        }
        /// <seealso cref="SubscriptionActivated"/>
        /// <seealso cref="m_subscriptionActivated"/>
        private void InvokeSubscriptionActivated(ClientSubscriptionEventArgs e)
        {
            // The field is read once, so a concurrent remove cannot cause a call on null; when
            // there are no subscribers, nothing happens.
            m_subscriptionActivated?.Invoke(this, e);
        }

        /// <seealso cref="SubscriptionsChanged"/>
        /// <seealso cref="InvokeSubscriptionsChanged"/>
        private EventHandler<ClientSubscriptionsEventArgs> m_subscriptionsChanged;
        /// <seealso cref="SubscriptionsChanged"/>
        /// <seealso cref="InvokeSubscriptionsChanged"/>
        public event EventHandler<ClientSubscriptionsEventArgs>
            SubscriptionsChanged
        {
            // Uses the same compare-and-swap retry loop as the SubscriptionActivated add accessor.
            add
            {
                EventHandler<ClientSubscriptionsEventArgs> prev;
                EventHandler<ClientSubscriptionsEventArgs> next = m_subscriptionsChanged;
                do
                {
                    prev = next;
                    EventHandler<ClientSubscriptionsEventArgs> value2 = (EventHandler<ClientSubscriptionsEventArgs>)Delegate.Combine(prev, value);
                    next = System.Threading.Interlocked.CompareExchange(ref m_subscriptionsChanged, value2, prev);
                }
                while (next != prev);
            }
            // Uses the same retry loop with Delegate.Remove.
            remove
            {
                EventHandler<ClientSubscriptionsEventArgs> prev;
                EventHandler<ClientSubscriptionsEventArgs> next = m_subscriptionsChanged;
                do
                {
                    prev = next;
                    EventHandler<ClientSubscriptionsEventArgs> value2 = (EventHandler<ClientSubscriptionsEventArgs>)Delegate.Remove(prev, value);
                    next = System.Threading.Interlocked.CompareExchange(ref m_subscriptionsChanged, value2, prev);
                }
                while (next != prev);
            }
        }
        /// <seealso cref="SubscriptionsChanged"/>
        /// <seealso cref="m_subscriptionsChanged"/>
        private void InvokeSubscriptionsChanged(
            ClientSubscriptionsEventArgs e)
        {
            // Raised only from ProcessChanges, that is, when the handler reports changes.
            m_subscriptionsChanged?.Invoke(this, e);
        }

        /// <seealso cref="SubscriptionDeactivated"/>
        /// <seealso cref="InvokeSubscriptionDeactivated"/>
        private EventHandler<ClientSubscriptionEventArgs> m_subscriptionDeactivated;
        /// <seealso cref="SubscriptionDeactivated"/>
        /// <seealso cref="InvokeSubscriptionDeactivated"/>
        public event EventHandler<ClientSubscriptionEventArgs>
            SubscriptionDeactivated
        {
            // Uses the same compare-and-swap retry loop as the other event accessors.
            add
            {
                EventHandler<ClientSubscriptionEventArgs> prev;
                EventHandler<ClientSubscriptionEventArgs> next = m_subscriptionDeactivated;
                do
                {
                    prev = next;
                    EventHandler<ClientSubscriptionEventArgs> value2 = (EventHandler<ClientSubscriptionEventArgs>)Delegate.Combine(prev, value);
                    next = System.Threading.Interlocked.CompareExchange(ref m_subscriptionDeactivated, value2, prev);
                }
                while (next != prev);
            }
            // Uses the same retry loop with Delegate.Remove.
            remove
            {
                EventHandler<ClientSubscriptionEventArgs> prev;
                EventHandler<ClientSubscriptionEventArgs> next = m_subscriptionDeactivated;
                do
                {
                    prev = next;
                    EventHandler<ClientSubscriptionEventArgs> value2 = (EventHandler<ClientSubscriptionEventArgs>)Delegate.Remove(prev, value);
                    next = System.Threading.Interlocked.CompareExchange(ref m_subscriptionDeactivated, value2, prev);
                }
                while (next != prev);
            }
        }
        /// <seealso cref="SubscriptionDeactivated"/>
        /// <seealso cref="m_subscriptionDeactivated"/>
        private void InvokeSubscriptionDeactivated(ClientSubscriptionEventArgs e)
        {
            // Raised only after a successful unsubscribe whose subscription can still be looked
            // up.
            m_subscriptionDeactivated?.Invoke(this, e);
        }

        /// <summary>
        /// Constructs a new ChannelsSubscriber using the client and the
        /// ClientSubscriptionsHandler. The client will be used for internal
        /// communication and the subscriptionsHandler will be used for
        /// handling of subscriptions.
        /// </summary>
        internal ChannelsSubscriber(
            Client client,
            ClientSubscriptionsHandler subscriptionsHandler) : base(client)
        {
            // The client itself goes to the base constructor; the handler is stored here and used
            // by every request.
            PriroraAssert.Assert(client != null, "client != null");
            PriroraAssert.Assert(
                subscriptionsHandler != null, "subscriptionsHandler != null");
            m_subscriptionsHandler = subscriptionsHandler;
            // Registers this object so that the handler reports subscription changes through
            // ProcessChanges; Dispose undoes this.
            m_subscriptionsHandler.ChangeHandler = this;
        }

        /// <summary>
        /// Passes the limit straight through from the handler.
        /// </summary>
        public UInt16 MaxSubscriptions
        {
            get { return m_subscriptionsHandler.MaxSubscriptions; }
        }

        /// <summary>
        /// Whether the maximum number of subscriptions has been reached.
        /// </summary>
        private bool MaxSubscriptionsReached
        {
            get
            {
                // Counts every subscription the handler holds, and is true only when that count
                // equals MaxSubscriptions exactly.
                return m_subscriptionsHandler.AllSubscriptions.Count ==
                    MaxSubscriptions;
            }
        }

        /// <summary>
        /// This method processes a subscribe request in a client work
        /// thread.
        /// </summary>
        public bool Subscribe(SubscriptionRequest request)
        {
            PriroraAssert.Assert(request != null);
            // When the limit has been reached, the request is rejected at once: an error is
            // logged, no callback is attached, nothing is queued, and the method returns false.
            if (MaxSubscriptionsReached)
            {
                TraceSource.TraceEvent(TraceEventType.Error,
                    0,
                    "ChannelsSubscriber.Subscribe({0}): already reached " +
                    "maximum number of subscriptions.",
                    request);
                return false;
            }
            // The callback is attached before the work is queued, so response processing is in
            // place whenever the request completes.
            request.Callback += ProcessSubscribeResponse;
            // Returns whatever EnqueueClientRequestWork reports. The first call passes false as
            // the second argument, while retries pass true.
            return EnqueueClientRequestWork(
                () => m_subscriptionsHandler.RequestSubscribe(request),
                false, "Subscribe");
        }

        /// <summary>
        /// This method processes an unsubscribe request in a client work
        /// thread.
        /// </summary>
        public bool Unsubscribe(SubscriptionRequest request)
        {
            PriroraAssert.Assert(request != null);
            // Unlike Subscribe, there is no limit check here, so an unsubscribe is always queued.
            request.Callback += ProcessUnsubscribeResponse;
            return EnqueueClientRequestWork(
                () => m_subscriptionsHandler.RequestUnsubscribe(request),
                false, "Unsubscribe");
        }

        /// <summary>
        /// As an explicit interface implementation, this can only be called through
        /// IHandlesClientSubscriptionsChanges, as the registered handler does. It forwards the
        /// array unchanged as event data.
        /// </summary>
        void IHandlesClientSubscriptionsChanges.ProcessChanges(
            ClientSubscription[] subscriptions)
        {
            InvokeSubscriptionsChanged(
                new ClientSubscriptionsEventArgs(subscriptions));
        }

        /// <summary>
        /// This method is the callback for subscription requests.
        /// </summary>
        private void ProcessSubscribeResponse(SubscriptionRequest request)
        {
            // The channel and device name are read up front and used only for the lookup after a
            // success.
            ChannelType channel = request.Channel;
            string name = request.DeviceName;
            // On failure, the same request object is queued again. Its callback stays attached, so
            // the retry's result returns here. This code sets no limit on the number of retries.
            if (!request.WasSuccessful)
            {
                TraceSource.TraceEvent(TraceEventType.Warning,
                    0,
                    "ChannelsSubscriber.ProcessSubscribeResponse({0}): " +
                    "request was unsuccessful: {1}. Retrying.",
                    request, request.ErrorString);
                // Passes true as the second argument, unlike Subscribe, and ignores the result of
                // queueing.
                EnqueueClientRequestWork(
                    () => m_subscriptionsHandler.RequestSubscribe(request),
                    true, "ProcessSubscribeResponse");
                return;
            }

            // Looks up the subscription that the handler now holds for this channel and device
            // name.
            ClientSubscription subscription = m_subscriptionsHandler.
                GetSubscription(channel, name);
            // A success with no matching subscription is logged as an error, and no event is
            // raised.
            if (subscription == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error,
                    0,
                    "ChannelsSubscriber.ProcessSubscribeResponse({0}): " +
                    "request was successful but subscription " +
                    "could not be retrieved.",
                    request);
                return;
            }

            // Checked after the success only to log a warning; the activation event is still
            // raised below.
            if (MaxSubscriptionsReached)
            {
                TraceSource.TraceEvent(TraceEventType.Warning,
                    0,
                    "ChannelsSubscriber.ProcessSubscribeResponse({0}): " +
                    "maximum number of subscriptions has now been reached.",
                    request);
            }
            InvokeSubscriptionActivated(
                new ClientSubscriptionEventArgs(subscription));
        }

        /// <summary>
        /// This method is the callback for unsubscription requests.
        /// </summary>
        private void ProcessUnsubscribeResponse(SubscriptionRequest request)
        {
            // Follows the same flow as ProcessSubscribeResponse, but ends in the deactivation
            // event.
            ChannelType channel = request.Channel;
            string name = request.DeviceName;
            // A failed unsubscribe is retried the same way, again with no retry limit and with the
            // queueing result ignored.
            if (!request.WasSuccessful)
            {
                TraceSource.TraceEvent(TraceEventType.Warning,
                    0,
                    "ChannelsSubscriber.ProcessUnsubscribeResponse({0}): " +
                    "request was unsuccessful: {1}. Retrying.",
                    request, request.ErrorString);
                EnqueueClientRequestWork(
                    () => m_subscriptionsHandler.RequestUnsubscribe(request),
                    true, "ProcessUnsubscribeResponse");
                return;
            }

            // The lookup happens after the unsubscribe succeeded, so SubscriptionDeactivated is
            // raised only if the handler still returns a subscription for this channel and name.
            ClientSubscription subscription = m_subscriptionsHandler.
                GetSubscription(channel, name);
            if (subscription == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error,
                    0,
                    "ChannelsSubscriber.ProcessUnsubscribeResponse({0}): " +
                    "request was successful but subscription " +
                    "could not be retrieved.",
                    request);
                return;
            }
            InvokeSubscriptionDeactivated(
                new ClientSubscriptionEventArgs(subscription));
        }

        /// <summary>
        /// The handler's ChangeHandler is only cleared when disposing is true; on the finalizer
        /// path, just the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Drops all subscribers, so the disposed object keeps no references to them.
                    m_subscriptionActivated = null;
                    m_subscriptionsChanged = null;
                    m_subscriptionDeactivated = null;
                    // Reads the field once into a local. Clearing ChangeHandler stops further
                    // ProcessChanges calls, and a second Dispose then skips this block.
                    var handler = m_subscriptionsHandler;
                    if (handler != null)
                    {
                        handler.ChangeHandler = null;
                        m_subscriptionsHandler = null;
                    }
                }
            }
            finally
            {
                // The finally block makes the base class dispose even if clearing the fields above
                // throws.
                base.Dispose(disposing);
            }
        }
    }
}
