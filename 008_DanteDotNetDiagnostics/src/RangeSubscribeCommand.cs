/*
 * Command that subscribes a contiguous block of RX channels on one device to a block of TX
 * channels, or clears the block when no TX device is given. Execute finds the RX device and cuts
 * out its channel range. It then either clears those channels, or finds the TX device, cuts out
 * its range the same way, and passes both arrays to SubscribeRange in the base class, which pairs
 * them by position. Each failing step returns early, so no subscription is requested unless both
 * ranges were built.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using System;


namespace DanteDotNet.Diagnostics {
   /// <summary>
   /// Subscribes a range of RX channels to a TX channel or a range of TX channels.
   /// </summary>
   internal sealed class RangeSubscribeCommand : SubscriptionCommandBase {
      private const string CommandName = "RANGESUBscribe";
      /// <summary>
      /// The same constants name the arguments in the Cmd definition and in Execute's lookups,
      /// which keeps the two sides in step.
      /// </summary>
      private const string RxDeviceNameArg = "RXDeviceName";
      private const string FirstRxChannelIndexArg = "FirstRXChannelIndex";
      private const string RxChannelCountArg = "RXChannelCount";
      private const string TxDeviceNameArg = "TXDeviceName";
      private const string FirstTxChannelIndexArg = "FirstTXChannelIndex";
      private const string TxChannelCountArg = "TXChannelCount";
      private const string RepeatArg = "Repeat";

      public override Cmd Cmd {
         get {
            // Three positional arguments select the RX range. The -d, -s and -c switches select
            // the TX range, and -r lets the TX sequence wrap around.
            return new Cmd(
               CommandName,
               "Subscribes a range of RX channels to a TX channel or a range of TX channels",
               Execute,
               new MandatoryArgument( RxDeviceNameArg, "Name of the device that hosts the RX channels to be subscribed/unsubscribed." ),
               new OptionalArgument( FirstRxChannelIndexArg, "Zero-based index of the first RX channel to be subscribed/unsubscribed. Omit to start at the first RX channel." ),
               new OptionalArgument( RxChannelCountArg, "Number of RX channels to be subscribed/unsubscribed. Omit to exhaust RX channels." ),
               new SwitchValueArgument( 'd', TxDeviceNameArg, "Name of the device that hosts the TX channels to be subscribed to. Omit to clear subscriptions of specified RX channels." ),
               new SwitchValueArgument( 's', FirstTxChannelIndexArg, "Zero-based index of the first TX channel to be subscribed to. Omit to start at the first TX channel. Only valid in combination with {0}.", TxDeviceNameArg ),
               new SwitchValueArgument( 'c', TxChannelCountArg, "Number of TX channels to be subscribed. Omit to exhaust TX channels. Only valid in combination with {0}.", TxDeviceNameArg ),
               new SwitchArgument( 'r', RepeatArg, "Repeat the sequence of TX channels if a larger number of RX channels is specified." )
            );
         }
      }

      private void Execute( UserArgumentValues args ) {
         if ( !args.GetValueForArgument( RxDeviceNameArg, out string rxDeviceName ) )
            return;

         RoutingDevice rxDevice = GetOrOpenConnectionToDevice( rxDeviceName );
         if ( rxDevice == null ) {
            Console.WriteLine( "Failed to get or open a connection to \"{0}\".", rxDeviceName );
            return;
         }

         // A null array means the start index or count did not fit the device's RX channels;
         // GetChannelRange has already printed the reason.
         RxChannel[] rxChannels = GetChannelRange( args, rxDevice.DeviceRxChannels, FirstRxChannelIndexArg, RxChannelCountArg );
         if ( rxChannels == null )
            return;

         // With no TX device, the -s, -c and -r switches are never read, and every RX channel in
         // the range is unsubscribed.
         if ( !args.GetValueForArgument( TxDeviceNameArg, out string txDeviceName ) ) {
            ClearSubscriptions( rxChannels );
            return;
         }

         RoutingDevice txDevice = GetOrOpenConnectionToDevice( txDeviceName );
         if ( txDevice == null ) {
            Console.WriteLine( "Failed to get or open a connection to \"{0}\".", txDeviceName );
            return;
         }

         TxChannel[] txChannels = GetChannelRange( args, txDevice.DeviceTxChannels, FirstTxChannelIndexArg, TxChannelCountArg );
         if ( txChannels == null )
            return;

         // Example: an RX range of 8 with a TX range of 2 and -r subscribes the RX channels to TX
         // 0,1,0,1 and so on; without -r the length mismatch makes SubscribeRange print a failure
         // and request nothing.
         SubscribeRange( rxChannels, txChannels, args.ArgumentIsPresent( RepeatArg ) );
      }
   }
}
