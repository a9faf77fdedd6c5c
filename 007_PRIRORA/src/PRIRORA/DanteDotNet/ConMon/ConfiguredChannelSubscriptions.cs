namespace PRIRORA.DanteDotNet.ConMon
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;

	using DanteFacade.ConMon;

	using UtilsLib;

	/// <summary>
	/// This class acts as a container for channel subscriptions, and makes sure
	/// that invalidated subscriptions are remade.
	/// </summary>
	public sealed class ConfiguredChannelSubscriptions : ClientComponent
	{
		private ChannelsSubscriber channelsSubscriber;

		private readonly List<ClientSubscription> subscriptions = new List<ClientSubscription>();

		private EventHandler<ClientSubscriptionEventArgs> subscriptionStatusChanged;

		internal ConfiguredChannelSubscriptions( Client client, ChannelsSubscriber channelsSubscriber )
			: base ( client )
		{
			PriroraAssert.Assert(client != null, "client != null");
			PriroraAssert.Assert(channelsSubscriber != null, "channelsSubscriber != null");

			this.channelsSubscriber = channelsSubscriber;
			this.channelsSubscriber.SubscriptionActivated += RefreshSubscription;
			this.channelsSubscriber.SubscriptionsChanged += CommitSubscriptionChanges;
			this.channelsSubscriber.SubscriptionDeactivated += ClearSubscription;

			this.Client.Reconnected += RemakeInvalidatedSubscriptions;
			this.Client.Disconnected += InvalidateExistingSubscriptions;
		}

		/// <summary>
		/// Gets a reference to all channel subscriptions. The array represents the current 
		/// state of subscriptions since the last time this property was accessed.
		/// </summary>
		public ClientSubscription[] AllSubscriptions
		{
			get
			{
				lock ( this.subscriptions )
				{
					return this.subscriptions.ToArray();
				}
			}
		}

		/// <summary>
		/// Updates an existing invalid subscription, or appends a new subscription.
		/// </summary>
		/// <param name="subscription">The new subscription.</param>
		private void AddOrUpdateExistingSubscription( ClientSubscription subscription )
		{
			PriroraAssert.Assert(subscription != null, "subscription != null");

			lock ( this.subscriptions )
			{
				// Matching is by the subscription's own Matches test, not reference equality, so a
				// fresh object for the same channel replaces the stale entry.
				ClientSubscription existingSubscription = this.subscriptions.FirstOrDefault( subscription.Matches );
				if ( existingSubscription == null )
				{
					this.subscriptions.Add( subscription );
				}
				else
				{
					// Replacing in place keeps list order stable, so snapshots from
					// AllSubscriptions list channels in the order they were first seen.
					int idx = this.subscriptions.IndexOf( existingSubscription );
					this.subscriptions.Remove( existingSubscription );
					this.subscriptions.Insert( idx, subscription );
				}
			}

			// Announce runs outside the lock so handlers can read AllSubscriptions or re-enter
			// this class without holding the list lock.
			this.Announce( subscription );
		}

		/// <summary>
		/// Puts all subscriptions in an invalidate state.
		/// </summary>
		private void InvalidateExistingSubscriptions()
		{
			lock ( this.subscriptions )
			{
				// Entries are kept, only invalidated, so RemakeInvalidatedSubscriptions can find
				// them again after Reconnected.
				foreach ( ClientSubscription subscription in this.subscriptions )
				{
					subscription.Invalidate();
				}
			}
		}

		/// <summary>
		/// Creates new requests for all invalidated subscriptions.
		/// </summary>
		private void RemakeInvalidatedSubscriptions()
		{
			lock ( this.subscriptions )
			{
				// Only entries whose IsValid is false are resent; an entry already refreshed by an
				// activation since the disconnect is skipped.
				ClientSubscription[] invalidSubscriptions = this.subscriptions.Where( s => !s.IsValid ).ToArray();
				this.TraceSource.TraceEvent( TraceEventType.Verbose, 0, "ConfiguredChannelSubscriptions.RemakeInvalidatedSubscriptions: attempting to remake {0} invalidated subscriptions.", invalidSubscriptions.Length );
				// New requests are built from Channel and DeviceName alone; the old subscription
				// object is not resent, and it is replaced when activation arrives.
				foreach ( SubscriptionRequest request in invalidSubscriptions.Select(s => new SubscriptionRequest(s.Channel, s.DeviceName)) )
				{
					// Subscribe is called while the list lock is held; if its response raised an
					// activation on this same thread, the lock would be re-entered, which Monitor
					// allows.
					this.channelsSubscriber.Subscribe( request );
				}
			}
		}

		public event EventHandler<ClientSubscriptionEventArgs> SubscriptionStatusChanged
		{
			add
			{
				// Lock-free add: retry the compare-exchange until no other thread has changed the
				// delegate in between, so concurrent subscribes are not lost.
				EventHandler<ClientSubscriptionEventArgs> handler = this.subscriptionStatusChanged;
				EventHandler<ClientSubscriptionEventArgs> previousHandler;
				do
				{
					previousHandler = handler;
					EventHandler<ClientSubscriptionEventArgs> newHandler = (EventHandler<ClientSubscriptionEventArgs>)Delegate.Combine( previousHandler, value );
					handler = Interlocked.CompareExchange( ref this.subscriptionStatusChanged, newHandler, previousHandler );
				} while ( !ReferenceEquals( handler, previousHandler ) );
			}
			remove
			{
				EventHandler<ClientSubscriptionEventArgs> handler = this.subscriptionStatusChanged;
				EventHandler<ClientSubscriptionEventArgs> previousHandler;
				do
				{
					previousHandler = handler;
					EventHandler<ClientSubscriptionEventArgs> newHandler = (EventHandler<ClientSubscriptionEventArgs>)Delegate.Remove( previousHandler, value );
					handler = Interlocked.CompareExchange( ref this.subscriptionStatusChanged, newHandler, previousHandler );
				} while ( !ReferenceEquals( handler, previousHandler ) );
			}
		}

		/// <summary>
		/// Announces the subscription status.
		/// </summary>
		/// <param name="subscription">The subscription to report.</param>
		private void Announce( ClientSubscription subscription )
		{
			PriroraAssert.Assert(subscription != null, "subscription != null");

			this.Client.Trace.TraceEvent( TraceEventType.Verbose, 0, "AnnounceSubscriptionStatus: {0} ({1})", subscription, subscription.RxStatus );

			// The field is read twice, so a handler removed by another thread between the check
			// and the call can leave it null at the call.
			if ( this.subscriptionStatusChanged != null )
			{
				this.subscriptionStatusChanged(this, new ClientSubscriptionEventArgs(subscription));
			}
		}

		/// <summary>
		/// We've been disconnected: invalidate all subscriptions.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void InvalidateExistingSubscriptions ( object sender, EventArgs e )
		{
			this.InvalidateExistingSubscriptions();
		}

		/// <summary>
		/// We've reconnected: resend invalidated subscriptions.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void RemakeInvalidatedSubscriptions ( object sender, EventArgs e )
		{
			this.RemakeInvalidatedSubscriptions();
		}

		/// <summary>
		/// A new subscription has been activated: add or replace it in our list.
		/// </summary>
		/// <param name="o">The event sender.</param>
		/// <param name="e">The <see cref="ClientSubscriptionEventArgs"/> instance containing the event data.</param>
		private void RefreshSubscription ( object o, ClientSubscriptionEventArgs e )
		{
			ClientSubscription subscription = e.Subscription;
			// Activation events with no subscription are ignored rather than asserted on.
			if ( subscription != null )
			{
				this.AddOrUpdateExistingSubscription( subscription );
			}
		}

		/// <summary>
		/// The list of subscriptions have been updated: add or replace them in our list.
		/// </summary>
		/// <param name="o">The sender.</param>
		/// <param name="e">The <see cref="ClientSubscriptionsEventArgs"/> instance containing the event data.</param>
		private void CommitSubscriptionChanges ( object o, ClientSubscriptionsEventArgs e )
		{
			foreach ( ClientSubscription subscription in e.ClientSubscriptions )
			{
				this.AddOrUpdateExistingSubscription( subscription );
			}
		}

		/// <summary>
		/// A subscription has been deactivated: remove the subscription from our list,  and 
		/// mark it as invalid.
		/// </summary>
		/// <param name="o">The sender of the event.</param>
		/// <param name="e">The <see cref="ClientSubscriptionEventArgs"/> instance containing the event data.</param>
		private void ClearSubscription ( object o, ClientSubscriptionEventArgs e )
		{
			ClientSubscription subscriptionToClear = e.Subscription;
			lock ( this.subscriptions )
			{
				// Deactivated entries are removed, not only invalidated, so a reconnect does not
				// resubscribe them.
				ClientSubscription existingSubscription = this.subscriptions.FirstOrDefault( subReceived => subReceived.Matches(subscriptionToClear));
				if ( existingSubscription != null )
				{
					this.subscriptions.Remove( existingSubscription );
					existingSubscription.Invalidate();
				}
			}
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		protected override void Dispose ( bool disposing )
		{
			try
			{
				if ( disposing )
				{
					// Handlers are dropped first so no status event fires while the component is
					// being torn down.
					this.subscriptionStatusChanged = null;

					Client client = this.Client;
					if ( client != null )
					{
						client.Reconnected -= RemakeInvalidatedSubscriptions;
						client.Disconnected -= InvalidateExistingSubscriptions;
					}

					ChannelsSubscriber theChannelsSubscriber = this.channelsSubscriber;
					if ( theChannelsSubscriber != null )
					{
						theChannelsSubscriber.SubscriptionActivated -= RefreshSubscription;
						theChannelsSubscriber.SubscriptionsChanged -= CommitSubscriptionChanges;
						theChannelsSubscriber.SubscriptionDeactivated -= ClearSubscription;

						// Nulling the subscriber after unhooking means a second Dispose skips the
						// unsubscribes.
						this.channelsSubscriber = null;
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}
	}
}
