/*
 * Sends global subscribe and unsubscribe requests for channel types to the client's
 * ClientSubscriptionsHandler, queued through EnqueueClientRequestWork, and reports the outcomes as
 * events. Before a request is queued, this class's response handler is appended to the request's
 * own callback. A successful response raises GlobalSubscriptionActivated or
 * GlobalSubscriptionDeactivated with the request's channel. A failed response is logged and the
 * same request is queued again. Dispose drops the event subscribers and the handler reference,
 * after which IsGloballySubscribedToChannel returns false.
 */
namespace PRIRORA.DanteDotNet.ConMon
{
	using System;
	using System.Diagnostics;
	using System.Threading;

	using DanteFacade.ConMon;

	using UtilsLib;

	public sealed class GlobalSubscriber : ClientComponent
	{
		private ClientSubscriptionsHandler subscriptionsHandler;

		private EventHandler<ChannelTypeEventArgs> globalSubscriptionActivated;

		private EventHandler<ChannelTypeEventArgs> globalSubscriptionDeactivated;

		internal GlobalSubscriber( Client client, ClientSubscriptionsHandler subscriptionsHandler) : base ( client )
		{
			PriroraAssert.Assert(client != null, "client != null");
			PriroraAssert.Assert(subscriptionsHandler != null, "subscriptionsHandler != null");

			this.subscriptionsHandler = subscriptionsHandler;
		}

		public bool IsGloballySubscribedToChannel ( ChannelType channelType )
		{
			// Copying the field to a local keeps the null check and the call on the same
			// reference, even if Dispose clears the field in the meantime.
			ClientSubscriptionsHandler handler = this.subscriptionsHandler;
			if ( handler != null )
			{
				return handler.IsGloballySubscribedOnChannel( channelType );
			}
			return false;
		}

		public bool GlobalSubscribe( GlobalSubscriptionRequest request )
		{
			PriroraAssert.Assert(request != null);

			// Delegate combination keeps any callback the caller already set and runs it before
			// this handler. If the callback was null, this handler is left alone in the invocation
			// list.
			request.Callback = request.Callback + this.ProcessGlobalSubscribeResponse;

			// The return value only reflects what EnqueueClientRequestWork reports. The outcome of
			// the subscription itself is handled later by the callback.
			return this.EnqueueClientRequestWork( () => this.subscriptionsHandler.RequestGlobalSubscribe(request), false, "GlobalSubscribe" );
		}

		public bool GlobalUnsubscribe( GlobalSubscriptionRequest request )
		{
			PriroraAssert.Assert(request != null);

			request.Callback = request.Callback + this.ProcessGlobalUnsubscribeResponse;

			return this.EnqueueClientRequestWork( () => this.subscriptionsHandler.RequestGlobalUnsubscribe(request), false, "GlobalUnsubscribe" );
		}

		private void ProcessGlobalSubscribeResponse ( GlobalSubscriptionRequest completed )
		{
			if ( completed.WasSuccessful )
			{
				this.TraceSource.TraceEvent( TraceEventType.Verbose, 0, "Successfully configured a global subscription ({0})", completed.Channel );

				this.OnGlobalSubscriptionActivated(new ChannelTypeEventArgs(completed.Channel));
				return;
			}

			this.TraceSource.TraceEvent( TraceEventType.Warning, 0, "Failed to configure a global subscription ({0}) with {1}. Retrying.", completed.Channel, completed.ErrorString );

			// The retry goes straight to the handler with the same request instead of going
			// through GlobalSubscribe. That request already carries this response handler, and
			// adding it again would run it twice per response. No attempt count is kept, so every
			// failed response queues one more attempt.
			this.EnqueueClientRequestWork( () => this.subscriptionsHandler.RequestGlobalSubscribe(completed), true, "ProcessGlobalSubscribeResponse" );
		}

		private void ProcessGlobalUnsubscribeResponse ( GlobalSubscriptionRequest completed )
		{
			if ( completed.WasSuccessful )
			{
				this.TraceSource.TraceEvent( TraceEventType.Verbose, 0, "Successfully unmade a global subscription ({0})", completed.Channel );
				this.OnGlobalSubscriptionDeactivated(new ChannelTypeEventArgs(completed.Channel));
				return;
			}

			this.TraceSource.TraceEvent( TraceEventType.Warning, 0, "Failed to unmake a global subscription ({0}) with {1}. Retrying.", completed.Channel, completed.ErrorString );

			// This uses the same retry scheme as subscribing, reusing the request object whose
			// callback already includes this handler.
			this.EnqueueClientRequestWork( () => this.subscriptionsHandler.RequestGlobalUnsubscribe(completed), true, "ProcessGlobalUnsubscribeResponse" );
		}

		public event EventHandler<ChannelTypeEventArgs> GlobalSubscriptionActivated
		{
			add
			{
				// This is a lock-free add. It combines the new handler onto the current delegate
				// and publishes the result only if the field still holds the value that was read.
				// Otherwise it retries from the value another thread stored.
				EventHandler<ChannelTypeEventArgs> handler = this.globalSubscriptionActivated;
				EventHandler<ChannelTypeEventArgs> previousHandler;
				do
				{
					previousHandler = handler;
					EventHandler<ChannelTypeEventArgs> newHandler = (EventHandler<ChannelTypeEventArgs>)Delegate.Combine( previousHandler, value );
					handler = Interlocked.CompareExchange( ref this.globalSubscriptionActivated, newHandler, previousHandler );
				} while ( !ReferenceEquals( handler, previousHandler ) );
			}
			remove
			{
				EventHandler<ChannelTypeEventArgs> handler = this.globalSubscriptionActivated;
				EventHandler<ChannelTypeEventArgs> previousHandler;
				do
				{
					previousHandler = handler;
					EventHandler<ChannelTypeEventArgs> newHandler = (EventHandler<ChannelTypeEventArgs>)Delegate.Remove( previousHandler, value );
					handler = Interlocked.CompareExchange( ref this.globalSubscriptionActivated, newHandler, previousHandler );
				} while ( !ReferenceEquals( handler, previousHandler ) );
			}
		}

		/// <summary>
		/// Announces that the named channel was globally subscribed to.
		/// </summary>
		private void OnGlobalSubscriptionActivated(ChannelTypeEventArgs e)
		{
			// With no subscribers the event is dropped. The sender is always this instance.
			if ( this.globalSubscriptionActivated != null )
			{
				this.globalSubscriptionActivated(this, e);
			}
		}

		public event EventHandler<ChannelTypeEventArgs> GlobalSubscriptionDeactivated
		{
			add
			{
				// Same compare-and-swap loop as GlobalSubscriptionActivated uses.
				EventHandler<ChannelTypeEventArgs> handler = this.globalSubscriptionDeactivated;
				EventHandler<ChannelTypeEventArgs> previousHandler;
				do
				{
					previousHandler = handler;
					EventHandler<ChannelTypeEventArgs> newHandler = (EventHandler<ChannelTypeEventArgs>)Delegate.Combine( previousHandler, value );
					handler = Interlocked.CompareExchange( ref this.globalSubscriptionDeactivated, newHandler, previousHandler );
				} while ( !ReferenceEquals( handler, previousHandler ) );
			}
			remove
			{
				EventHandler<ChannelTypeEventArgs> handler = this.globalSubscriptionDeactivated;
				EventHandler<ChannelTypeEventArgs> previousHandler;
				do
				{
					previousHandler = handler;
					EventHandler<ChannelTypeEventArgs> newHandler = (EventHandler<ChannelTypeEventArgs>)Delegate.Remove( previousHandler, value );
					handler = Interlocked.CompareExchange( ref this.globalSubscriptionDeactivated, newHandler, previousHandler );
				} while ( !ReferenceEquals( handler, previousHandler ) );
			}
		}

		/// <summary>
		/// Announces that the named channel was globally unsubscribed from.
		/// </summary>
		private void OnGlobalSubscriptionDeactivated(ChannelTypeEventArgs e)
		{
			if ( this.globalSubscriptionDeactivated != null )
			{
				this.globalSubscriptionDeactivated(this, e);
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
					// Clearing the event fields drops all subscribers without calling their remove
					// accessors.
					this.globalSubscriptionActivated = null;
					this.globalSubscriptionDeactivated = null;

					// With the handler gone, IsGloballySubscribedToChannel reports false for every
					// channel type.
					this.subscriptionsHandler = null;
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}
	}
}
