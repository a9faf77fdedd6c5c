/*
 * Shared arguments and helpers for the subscription commands, turning user arguments into
 * SetSubscription requests. Single-channel lookups resolve a device by name and a channel by
 * index. Range lookups cut a contiguous run of channels from an optional start and count. The
 * resulting RX and TX arrays are matched purely by position, and requests are grouped by the host
 * device of each RX channel, so each device receives its requests together with one progress line.
 */
using DanteFacade;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using System;
using System.Collections.Generic;
using System.Linq;


namespace DanteDotNet.Diagnostics {
   internal abstract class SubscriptionCommandBase : Command {
      /// <summary>
      /// SubscribeCommand uses these four arguments; the range command defines its own argument
      /// names instead.
      /// </summary>
      protected static readonly Argument rxDeviceArg = new MandatoryArgument( "RXDevice", "Name of the receiving (subscribing) device." );
      protected static readonly Argument rxChannelArg = new MandatoryArgument( "RXChannel", "Index of the channel to which the subscription is made." );
      protected static readonly Argument txDeviceArg = new OptionalArgument( "TXDevice", "Name of the transmitting device (omit to clear subscription)." );
      protected static readonly Argument txChannelArg = new OptionalArgument( "TXChannel", "Index of the transmitted channel (omit to clear subscription)." );

      /// <summary>
      /// Finds the RX device by name and then the RX channel by integer index, printing a message
      /// and returning false at the first step that fails; after a false result, channel is null
      /// and device may still be set.
      /// </summary>
      protected bool TryGetRxChannel( UserArgumentValues args, out RoutingDevice device, out RxChannel channel ) {
         args.GetValueForArgument( rxDeviceArg.Name, out string deviceName );
         device = GetOrOpenConnectionToDevice( deviceName );
         if ( device == null ) {
            Console.WriteLine( "Failed to find RX device {0}", deviceName );
            channel = null;

            return false;
         }

         // An index that does not parse as an int is reported against the device that was already
         // found.
         if ( !args.GetInt32ValueForArgument( rxChannelArg.Name, out int channelIndex ) ) {
            Console.WriteLine( "Invalid RX channel index for {0}", device );
            channel = null;
            return false;
         }
         // The parsed index is cast to uint for the lookup; a null channel means the device
         // returned no RX channel for that index.
         channel = device.DeviceRxChannels.GetChannelByIndex( ( uint ) channelIndex );
         if ( channel == null ) {
            Console.WriteLine( "Failed to recover RX channel of index {0} from {1}", channelIndex, device );
            return false;
         }

         return true;
      }

      /// <summary>
      /// Same steps as TryGetRxChannel for the TX side, reading the TXDevice and TXChannel
      /// arguments and searching the device's TX channels.
      /// </summary>
      protected bool TryGetTxChannel( UserArgumentValues args, out RoutingDevice device, out TxChannel channel ) {
         args.GetValueForArgument( txDeviceArg.Name, out string deviceName );
         device = GetOrOpenConnectionToDevice( deviceName );
         if ( device == null ) {
            Console.WriteLine( "Failed to find TX device {0}", deviceName );
            channel = null;

            return false;
         }

         if ( !args.GetInt32ValueForArgument( txChannelArg.Name, out int channelIndex ) ) {
            Console.WriteLine( "Invalid TX channel index for {0}", device );
            channel = null;
            return false;
         }
         channel = device.DeviceTxChannels.GetChannelByIndex( ( uint ) channelIndex );
         if ( channel == null ) {
            Console.WriteLine( "Failed to recover TX channel of index {0} from {1}", channelIndex, device );
            return false;
         }

         return true;
      }

      /// <summary>
      /// Returns the channels from the start index onward, cut to the requested count when one is
      /// given, or prints the reason and returns null when the range cannot be formed.
      /// </summary>
      protected static TChannel[] GetChannelRange<TChannel>( UserArgumentValues args, DeviceChannels<TChannel> deviceChannels, string firstIndexArgName, string countArgName ) where TChannel : Channel {
         // A start argument that yields no uint falls back to index 0.
         if ( !args.GetUInt32ValueForArgument( firstIndexArgName, out uint firstIndex ) )
            firstIndex = 0;

         TChannel[] allChannels = deviceChannels.AllChannels;
         // The start index must lie inside the channel list, so a device with no channels fails
         // even at index 0.
         if ( allChannels.Length <= firstIndex ) {
            Console.WriteLine( "Insufficient channels ({0}) to start at index {1}.", allChannels.Length, firstIndex );
            return null;
         }

         IEnumerable<TChannel> range = allChannels.Skip( ( int ) firstIndex );

         // Example: with 8 channels, start 6 and count 4, Take yields only 2 channels, the length
         // check fails and null is returned rather than a short range.
         if ( args.GetUInt32ValueForArgument( countArgName, out uint count ) ) {
            TChannel[] taken = range.Take( ( int ) count ).ToArray();
            if ( taken.Length != count ) {
               Console.WriteLine( "Insufficient channels ({0}) to start at index {1} and take a range of {2}.", allChannels.Length, firstIndex, count );
               return null;
            }

            range = taken;
         }

         // Without a count, the range runs to the last channel; for example, 8 channels from start
         // 3 gives 5.
         return range.ToArray();
      }

      /// <summary>
      /// Every channel gets a blank subscription, sent through its own host device; grouping only
      /// batches the per-device message and calls.
      /// </summary>
      protected static void ClearSubscriptions( RxChannel[] rxChannels ) {
         foreach ( var deviceGroup in rxChannels.GroupBy( ( RxChannel channel ) => channel.HostDevice ) ) {
            RoutingDevice device = deviceGroup.Key;
            Console.WriteLine( "Unsubscribing {0} channels at {1}.", deviceGroup.Count(), device );
            foreach ( RxChannel rxChannel in deviceGroup )
               device.SetSubscription( rxChannel, DanteSubscription.Blank );
         }
      }

      /// <summary>
      /// Equal lengths map one to one; in every other case the repeat flag decides between wrapping
      /// the TX sequence and failing.
      /// </summary>
      protected static void SubscribeRange( RxChannel[] rxChannels, TxChannel[] txChannels, bool repeat = false ) {
         if ( txChannels.Length == rxChannels.Length ) {
            ApplySubscriptions( rxChannels, txChannels );
            return;
         }

         // Example: 10 RX and 4 TX give repeatCount 10 / 4 + 1 = 3, a TX sequence 12 long, of
         // which Zip uses the first 10: TX 0-3, 0-3, 0-1. When TX is longer than RX, repeatCount
         // is 1 and the extra TX channels go unused.
         if ( repeat ) {
            int repeatCount = rxChannels.Length / txChannels.Length + 1;
            IEnumerable<TxChannel> repeated = Enumerable.Repeat( txChannels, repeatCount ).SelectMany( ( TxChannel[] sequence ) => sequence );

            ApplySubscriptions( rxChannels, repeated );
            return;
         }

         // Without repeat, any mismatch, whether TX is longer or shorter, requests nothing.
         Console.WriteLine( "FAILED: RX and TX channel range lengths do not match ({0} vs {1}) and a repeated TX channel sequence was not requested, so can not perform subscriptions.", rxChannels.Length, txChannels.Length );
      }

      /// <summary>
      /// Zip stops at the shorter input, so a TX sequence longer than the RX array is allowed. Each
      /// subscription is built from its TX channel before the pairs are grouped by RX host device.
      /// </summary>
      private static void ApplySubscriptions( RxChannel[] rxChannels, IEnumerable<TxChannel> txChannels ) {
         var groups = from pair in rxChannels.Zip( txChannels.Select( CreateSubscription ),
                    ( RxChannel rxChannel, DanteSubscription subscription ) => new
                    {
                       rxChannel = rxChannel,
                       subscription = subscription
                    } )
                  group pair by pair.rxChannel.HostDevice;

         foreach ( var deviceGroup in groups ) {
            RoutingDevice device = deviceGroup.Key;
            Console.WriteLine( "Subscribing {0} channels at {1}.", deviceGroup.Count(), device );
            foreach ( var pair in deviceGroup )
               device.SetSubscription( pair.rxChannel, pair.subscription );
         }
      }

      /// <summary>
      /// The subscription names the TX device by its provisional name, while SubscribeCommand uses
      /// the actual name; a TX channel with no host device throws an ArgumentException here, during
      /// the grouping in ApplySubscriptions.
      /// </summary>
      private static DanteSubscription CreateSubscription( TxChannel txChannel ) {
         RoutingDevice device = txChannel.HostDevice;
         if ( device == null )
            throw new ArgumentException( "Provided TX channel has no host device", "txChannel" );

         return new DanteSubscription( device.Names.ProvisionalName, txChannel.Name );
      }
   }
}
