using System.Linq;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;
using TxChannel = PRIRORA.DanteDotNet.Routing.TxChannel;

namespace DanteDotNet.Diagnostics
{
    internal abstract class RoutingSubscriptionCommandBase : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
	{
		protected RoutingSubscriptionCommandBase() : base() {}

		/// <summary>
		/// A subscription with no device and no channel; sending it clears an RX channel's
		/// subscription. It is shared by every command in this hierarchy.
		/// </summary>
		protected static readonly Subscription EmptySubscription = new Subscription(null, null);

		/// <summary>
		/// Helper for getting a subset of an existing ordered collection of channels of a particular device by indices.
		/// </summary>
		/// <typeparam name="TChannel">Type of the channel (e.g., <see cref="RxChannel"/> or <see cref="TxChannel"/>).</typeparam>
		/// <param name="userArguments">The user arguments.</param>
		/// <param name="sourceChannels">Source channels.</param>
		/// <param name="firstIndexArg">Argument for index of the first channel.</param>
		/// <param name="countArg">Argument for number of channels to take.</param>
		/// <returns>Subset of source channels.</returns>
		protected static TChannel[] GetChannelRange<TChannel>
		(
			UserArgumentValues userArguments , DeviceChannels<TChannel> sourceChannels ,
			string firstIndexArg , string countArg
		)
		where TChannel : Channel
		{
			// An omitted start index means 0.
			if (!userArguments.GetUInt32ValueForArgument(firstIndexArg, out uint firstIndex)) { firstIndex = 0; }
			TChannel[] allChannels = sourceChannels.AllChannels;

			// This also rejects an empty channel collection, even when the start is 0.
			if ( allChannels.Length <= firstIndex )
			{
				System.Console.WriteLine ( "Insufficient channels ({0}) to start at index {1}." , allChannels.Length , firstIndex ) ;
				return null;
			}

			System.Collections.Generic.IEnumerable<TChannel> channels = System.Linq.Enumerable.Skip(allChannels, (int)firstIndex);
			// An omitted count takes every channel from firstIndex onwards.
			if (userArguments.GetUInt32ValueForArgument(countArg, out uint count ) )
			{
				TChannel[] range = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(channels, (int)count));
				// Take returns fewer channels when the range overruns. For example, 8 channels
				// with start 6 and count 4 give 2, so the call fails rather than silently
				// shortening the range. A count of 0 yields an empty array.
				if ( range.Length != count )
				{
					System.Console.WriteLine ("Insufficient channels ({0}) to start at index {1} and take a range of {2}.",
						allChannels.Length , firstIndex , count );
					return null;
				}
				channels = range;
			}

			return System.Linq.Enumerable.ToArray(channels);
		}

		/// <summary>
		/// Requests unsubscription of specified RX channels in batches by device.
		/// </summary>
		/// <param name="rxChannels">Specifies RX channels to be unsubscribed.</param>
		protected static void UnsubscribeChannels ( RxChannel [ ] rxChannels )
		{
			// Unsubscribe in batches by device
			foreach (SubscriptionBatch batch in rxChannels
				.GroupBy(rxChannel => rxChannel.HostDevice)
				.Select(group => new SubscriptionBatch(group.ToDictionary(rxChannel => rxChannel, rxChannel => EmptySubscription)))
				.Where(candidate => candidate.RxDevice != null))
			{
				System.Console.WriteLine ( "Unsubscribing {0} channels at {1}." , batch.Size , batch.RxDevice ) ;
				batch.RxDevice.BatchSubscribe ( BuildBatchRequest ( batch ) ) ;
			}
		}

		/// <summary>
		/// Requests 1:1 subscription of specified RX channels to TX channels by device.
		/// </summary>
		/// <param name="rxChannels">RX channels.</param>
		/// <param name="txChannels">TX channels.</param>
		/// <param name="repeatTxChannels">Flag to repeat the TX channels sequence to enable subscription of a larger number of RX channels.</param>
		protected static void SubscribeChannels ( RxChannel [ ] rxChannels , TxChannel [ ] txChannels , bool repeatTxChannels = false )
		{
			// Equal lengths pair the channels by position with no repetition.
			if ( txChannels.Length == rxChannels.Length ) { SubscribeOneToOne(rxChannels , txChannels); return; }

			if ( repeatTxChannels )
			{
				// The extra repetition covers the remainder, and Zip stops at the RX count. For
				// example, 10 RX and 4 TX give 3 copies (12 TX), pairing TX 0-3, 0-3, 0-1. With
				// fewer RX than TX, e.g. 2 and 5, only the first 2 TX channels are used.
				int repeatCount = rxChannels.Length / txChannels.Length + 1 ;
				System.Collections.Generic.IEnumerable<TxChannel> repeated = System.Linq.Enumerable.Repeat(txChannels, repeatCount).SelectMany(channels => channels);
				SubscribeOneToOne ( rxChannels , repeated ) ;
				return ;
			}

			System.Console.WriteLine (
				"FAILED: RX and TX channel range lengths do not match ({0} vs {1}) and a repeated TX channel sequence "
				+ "was not requested, so can not perform subscriptions." ,
				rxChannels.Length , txChannels.Length ) ;
			return ;
		}

		private static void SubscribeOneToOne (RxChannel [ ] rxChannels , System.Collections.Generic.IEnumerable<TxChannel> txChannels)
		{
			System.Console.WriteLine("Subscribing {0} RX channels one-to-one with specified TX channels.", rxChannels.Length);
			// Zip pairs by position and stops at the shorter sequence. GroupBy reads every pair
			// before the first batch is built, so a paired TX channel without a host device throws
			// from BuildSubscription before any request is sent.
			foreach (SubscriptionBatch batch in rxChannels
				.Zip(txChannels.Select(BuildSubscription), (rxChannel, subscription) => new { rxChannel, subscription })
				.GroupBy(pair => pair.rxChannel.HostDevice)
				.Select(group => new SubscriptionBatch(group.ToDictionary(pair => pair.rxChannel, pair => pair.subscription)))
				.Where(candidate => candidate.RxDevice != null))
			{
				batch.RxDevice.BatchSubscribe(BuildBatchRequest(batch));
			}
		}

		private static BatchSubscriptionRequest BuildBatchRequest (SubscriptionBatch subscriptionBatch)
		{
			BatchSubscriptionRequest request = new BatchSubscriptionRequest(subscriptionBatch);
			// Every batch reports only failures; success is silent.
			request.Callback = ReportBatchFailure;
			return request;
		}

		private static Subscription BuildSubscription ( TxChannel txChannel )
		{
			RoutingDevice hostDevice = txChannel.HostDevice;
			if (hostDevice == null) { throw new System.ArgumentException("Provided TX channel has no host device", "txChannel"); }
			return new Subscription(hostDevice.Names.ProvisionalName, txChannel.Name);
		}

		private static void ReportBatchFailure ( BatchSubscriptionRequest request )
		{
			if (!request.WasSuccessful) { System.Console.WriteLine("Error configuring subscription: {0}.", request.ErrorString); }
		}
	}
}
