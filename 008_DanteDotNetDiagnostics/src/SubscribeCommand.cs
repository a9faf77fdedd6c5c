/*
 * Command that sets or clears the subscription of a single RX channel. Execute finds the RX
 * channel through the base class helpers. When both TX arguments are given, it builds a
 * subscription naming the TX device's actual name and the TX channel; otherwise it uses a blank
 * subscription. The result goes to the RX device's SetSubscription.
 */
using DanteFacade;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using System;


namespace DanteDotNet.Diagnostics {
   /// <summary>
   /// Subscribes an RX channel to a TX channel.
   /// </summary>
   internal sealed class SubscribeCommand : SubscriptionCommandBase {
      public override Cmd Cmd {
         get {
            return new Cmd(
               "SUBscribe",
                "Subscribes an RX channel to a TX channel; omit TX device/channel to clear RX channel's subscription.",
                Execute,
                rxDeviceArg, rxChannelArg, txDeviceArg, txChannelArg
            );
         }
      }
      private void Execute( UserArgumentValues args ) {
         if ( !TryGetRxChannel( args, out RoutingDevice rxDevice, out RxChannel rxChannel ) )
            return;

         RoutingDevice txDevice = null;
         TxChannel txChannel = null;
         DanteSubscription subscription;
         // Both TX arguments must be present; giving only one of them clears the subscription
         // instead of reporting an error.
         if ( args.ArgumentIsPresent( txDeviceArg.Name ) && args.ArgumentIsPresent( txChannelArg.Name ) ) {
            if ( !TryGetTxChannel( args, out txDevice, out txChannel ) )
               return;

            subscription = new DanteSubscription( txDevice.Names.ActualName, txChannel.Name );
         }
         else
            subscription = DanteSubscription.Blank;

         // The description is built before the request is made; when clearing, txDevice and
         // txChannel are still null, so the right side reads NULL.
         string description = Describe( rxDevice, rxChannel ) + " <- " + Describe( txDevice, txChannel );
         rxDevice.SetSubscription( rxChannel, subscription );

         Console.WriteLine( "Requested " + description );
      }

      private static string Describe( RoutingDevice device, Channel channel ) {
         if ( device == null || channel == null )
            return "NULL";

         return channel.Name + "@" + device.Names.ActualName;
      }
   }
}
