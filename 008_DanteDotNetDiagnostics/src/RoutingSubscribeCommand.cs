/*
 * Single-channel subscribe command that resolves one RX channel by device name and index,
 * optionally resolves one TX channel the same way, and sends one subscription request to the RX
 * channel. If the TX side is absent or does not resolve, the empty subscription is sent instead,
 * which clears the RX channel. The request callback prints the outcome.
 */
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;
using TxChannel = PRIRORA.DanteDotNet.Routing.TxChannel;

namespace DanteDotNet.Diagnostics
{
	internal sealed class RoutingSubscribeCommand : RoutingSubscriptionCommandBase
	{
		// Argument definitions
		private static readonly Argument rxDeviceArg = new
			MandatoryArgument("RXDevice",
			"Name of the receiving (subscribing) device.");
		/// <summary>
		/// Channel arguments are integer indices into the device's channel list, not channel names.
		/// </summary>
		private static readonly Argument rxChannelArg = new
			MandatoryArgument ( "RXChannel" ,
			                    "Index of the channel to which the subscription is made." ) ;
		/// <summary>
		/// Both TX arguments are optional, and leaving them out is how a subscription is cleared.
		/// </summary>
		private static readonly Argument txDeviceArg = new
			OptionalArgument("TXDevice",
			"Name of the transmitting device (omit to clear subscription).");
		private static readonly Argument txChannelArg = new
			OptionalArgument ("TXChannel",
			                  "Index of the transmitted channel (omit to clear subscription).");

		/// <summary>Gets the command interpreter command instance for this command.</summary>
		public override Cmd Cmd
		{
			get
			{
				return new Cmd("SUBscribe",
					"Subscribes an RX channel to a TX channel; "
					+ "omit TX device/channel to clear RX channel's subscription.",
					Execute, rxDeviceArg, rxChannelArg, txDeviceArg, txChannelArg);
			}
		}

		private void Execute ( UserArgumentValues args )
		{
			// The RX device and channel must both resolve; otherwise nothing is requested. A
			// missing RX channel is reported inside TryGetRxChannel.
			if ( ! TryGetRxChannel ( args , out RoutingDevice
				                    rxDevice , out RxChannel rxChannel ) ) return ;

			// A TX channel index that is given but is no number fails the command, rather than
			// subscribing to channel 0.
			if ( args.ArgumentIsPresent ( txChannelArg.Name ) &&
			     ! args.GetInt32ValueForArgument ( txChannelArg.Name , out _ ) )
			{ System.Console.WriteLine ( "Invalid TX channel index" ) ; return ; }

			Subscription subscription;
			// When the TX side does not resolve, the shared empty subscription is sent, which
			// clears the RX channel. txDevice and txChannel may then be null.
			if ( TryGetTxChannel ( args , out RoutingDevice txDevice ,
			                        out TxChannel txChannel ) )
			{
				// The TX device is named here by its actual name, while the base class builds
				// range subscriptions from the provisional name.
				subscription = new Subscription ( txDevice.Names.ActualName , txChannel.Name );
			}
			else
			{
				subscription = EmptySubscription;
			}

			// The text is built before the request so the callback can reuse it. When the
			// subscription is cleared, the TX side reads NULL, for example NULL -> Amp1\@01.
			string description =
				DescribeChannel ( txDevice , txChannel ) + " -> " + DescribeChannel ( rxDevice , rxChannel );
			// The return value only tells whether the request was issued; whether the change
			// itself succeeded is printed by the callback.
			if ( rxChannel.RequestSetSubscription ( new SubscriptionRequest ( subscription )
				                                               { Callback = request =>
				                                               {
					                                               if ( request.WasSuccessful ) System.Console.WriteLine ( "Configured " + description ) ;
					                                               else System.Console.WriteLine ( "Failed to configure " + description + ": " + request.ErrorString ) ;
				                                               } } ) )
				System.Console.WriteLine ( "Requested " + description ) ;
			else System.Console.WriteLine ( "Failed to request " + description ) ;
		}

		/// <summary>
		/// Returns false, with txChannel null, when no TX device connection is obtained or the
		/// index matches no channel. Execute has already rejected a non-numeric index.
		/// </summary>
		private bool TryGetTxChannel (
			UserArgumentValues args ,
			out RoutingDevice txDevice ,
			out TxChannel txChannel)
		{
			args.GetValueForArgument(txDeviceArg.Name, out string txDeviceName);
			txDevice = GetOrOpenConnectionToDevice(txDeviceName); if (txDevice == null) { txChannel = null; return false; }

			args.GetInt32ValueForArgument(txChannelArg.Name, out int txChannelIndex);
			txChannel = txDevice.DeviceTxChannels.GetChannelByIndex((uint)txChannelIndex);
			if ( txChannel == null ) { System.Console.WriteLine ( "Failed to recover TX channel of index {0} from {1}",
				txChannelIndex , txDevice ) ; return false ; }
			return true ;
		}

		/// <summary>
		/// Works like TryGetTxChannel, except that a non-numeric RX index is reported here, because
		/// the RX channel is mandatory.
		/// </summary>
		private bool TryGetRxChannel (
			UserArgumentValues args ,
			out RoutingDevice rxDevice ,
			out RxChannel rxChannel)
		{
			args.GetValueForArgument ( rxDeviceArg.Name , out string rxDeviceName ) ;
			rxDevice = GetOrOpenConnectionToDevice ( rxDeviceName ) ;
			if (rxDevice == null) { rxChannel = null; return false; }

			if ( ! args.GetInt32ValueForArgument ( rxChannelArg.Name , out int rxChannelIndex ) )
			{ System.Console.WriteLine ( "Invalid RX channel index for {0}" , rxDevice ) ; rxChannel = null ; return false ; }
			// The lookup returns null for an index with no channel, and that case is reported
			// below.
			rxChannel = rxDevice.DeviceRxChannels.GetChannelByIndex((uint)rxChannelIndex);
			if ( rxChannel == null ) { System.Console.WriteLine ( "Failed to recover RX channel of index {0} from {1}",
				rxChannelIndex , rxDevice ) ; return false ; }
			return true ;
		}

		private static string DescribeChannel ( RoutingDevice device , Channel channel )
		{
			if (device == null || channel == null) { return "NULL"; }
			// Example: device Amp1 with channel 01 gives Amp1\@01.
			return device.Names.ActualName + "\\@" + channel.Name;
		}
	}
}
