/*
 * Remembers which channel types the GlobalSubscriber has reported as globally subscribed, and puts
 * them back after the client reconnects. Activation and deactivation events add and remove entries
 * in a locked list. The Reconnected event starts a pass that resubscribes every remembered type
 * the subscriber no longer reports as subscribed. Dispose detaches all three handlers and empties
 * the list.
 */
namespace PRIRORA.DanteDotNet.ConMon
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using DanteFacade.ConMon;

	public sealed class ConfiguredGlobalSubscriptions : ClientComponent
	{
		/// <summary>
		/// Holds each channel type at most once. Every reader and writer locks on the list itself.
		/// </summary>
		private readonly List<ChannelType> subscriptions = new List<ChannelType>();

		private GlobalSubscriber globalSubscriber;

		public ConfiguredGlobalSubscriptions ( Client client, GlobalSubscriber globalSubscriber ) : base ( client )
		{
			// Note: We rely on global subscriptions always being available

			this.globalSubscriber = globalSubscriber;
			this.globalSubscriber.GlobalSubscriptionActivated += AcceptGlobalSubscription;
			this.globalSubscriber.GlobalSubscriptionDeactivated += AcceptGlobalUnsubscription;

			this.Client.Reconnected += RemakeInvalidatedSubscriptions;
		}

		public ChannelType[] AllSubscriptions
		{
			get
			{
				lock ( this.subscriptions )
				{
					return this.subscriptions.ToArray();
				}
			}
		}

		private void RemakeInvalidatedSubscriptions()
		{
			// Dispose sets this field to null, so a pass that runs after disposal does nothing.
			if ( this.globalSubscriber == null )
			{
				return;
			}

			lock ( this.subscriptions )
			{
				// Only types that the subscriber does not currently report as subscribed are
				// requested again. For example, with two remembered types where one is still
				// reported as subscribed, a single request is sent.
				foreach ( GlobalSubscriptionRequest request in this.subscriptions.Where( this.IsUnsubscribedFromWithGlobalSubscriber ).Select( t => new GlobalSubscriptionRequest(t) ) )
				{
					this.globalSubscriber.GlobalSubscribe( request );
				}
			}
		}

		private void AcceptGlobalSubscription ( object o, ChannelTypeEventArgs e )
		{
			ChannelType ct = e.ChannelType;
			lock ( this.subscriptions )
			{
				// This duplicate check stops a repeated activation, such as one caused by a
				// reconnect resubscription, from adding a second entry.
				if ( this.subscriptions.Contains( ct ) )
				{
					return;
				}

				this.subscriptions.Add( ct );
			}
		}

		private void AcceptGlobalUnsubscription ( object o, ChannelTypeEventArgs e )
		{
			lock ( this.subscriptions )
			{
				this.subscriptions.Remove( e.ChannelType );
			}
		}

		/// <summary>
		/// The client has been reconnected; remake subscriptions.
		/// </summary>
		/// <param name="o">The sender of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void RemakeInvalidatedSubscriptions ( object o, EventArgs e )
		{
			this.RemakeInvalidatedSubscriptions();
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
					Client client = this.Client;
					if ( client != null )
					{
						client.Reconnected -= RemakeInvalidatedSubscriptions;
					}

					lock ( this.subscriptions )
					{
						this.subscriptions.Clear();
					}

					GlobalSubscriber sub = this.globalSubscriber;
					if ( sub != null )
					{
						// Once this field is cleared, RemakeInvalidatedSubscriptions returns early
						// from then on.
						this.globalSubscriber = null;
						sub.GlobalSubscriptionActivated -= AcceptGlobalSubscription;
						sub.GlobalSubscriptionDeactivated -= AcceptGlobalUnsubscription;
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		private bool IsUnsubscribedFromWithGlobalSubscriber ( ChannelType channelType )
		{
			return !this.globalSubscriber.IsGloballySubscribedToChannel( channelType );
		}
	}
}
