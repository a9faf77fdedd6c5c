using System.Linq;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;
using TxChannel = PRIRORA.DanteDotNet.Routing.TxChannel;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Handles SUBscribe for a single RX channel: subscribes it to one TX channel, or clears its
	/// subscription when no TX channel is resolved.
	/// </summary>
	internal sealed class RoutingSubscribeCommand : RoutingSubscriptionCommandBase
	{
		// Argument definitions
		private static readonly Argument rxDeviceArg = new
			MandatoryArgument("RXDevice",
			"Name of the receiving (subscribing) device.");
		private static readonly Argument rxChannelArg = new
			MandatoryArgument ( "RXChannel" ,
			                    "Index of the channel to which the subscription is made." ) ;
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

		private void Execute ( UserArgumentValues currentKeywords )
		{
			// The RX device and channel must both resolve; otherwise nothing is requested. A
			// missing RX channel is reported inside TryGetRxChannel.
			if ( ! TryGetRxChannel ( currentKeywords , out RoutingDevice
				                    activeUserData , out RxChannel categoryInstance ) ) return ;

			// A TX channel index that is given but is no number fails the command, rather than
			// subscribing to channel 0.
			if ( currentKeywords.ArgumentIsPresent ( txChannelArg.Name ) &&
			     ! currentKeywords.GetInt32ValueForArgument ( txChannelArg.Name , out _ ) )
			{ System.Console.WriteLine ( "Invalid TX channel index" ) ; return ; }

			Subscription subscription;
			// When the TX side does not resolve, the shared empty subscription is sent, which
			// clears the RX channel. childView and syncObject may then be null.
			if ( TryGetTxChannel ( currentKeywords , out RoutingDevice childView ,
			                        out TxChannel syncObject ) )
			{
				subscription = new Subscription ( childView.Names.ActualName , syncObject.Name );
			}
			else
			{
				subscription = EmptySubscription;
			}

			// For a cleared subscription the TX side prints as "NULL", e.g. "NULL -> RxDev\@Ch1".
			string description =
				DescribeChannel ( childView , syncObject ) + " -> " + DescribeChannel ( activeUserData , categoryInstance );
			// "Requested" only means the request was accepted. The callback reports the actual
			// outcome separately, when the request completes.
			if ( categoryInstance.RequestSetSubscription ( new SubscriptionRequest ( subscription )
				                                               { Callback = request =>
				                                               {
					                                               if ( request.WasSuccessful ) System.Console.WriteLine ( "Configured " + description ) ;
					                                               else System.Console.WriteLine ( "Failed to configure " + description + ": " + request.ErrorString ) ;
				                                               } } ) )
				System.Console.WriteLine ( "Requested " + description ) ;
			else System.Console.WriteLine ( "Failed to request " + description ) ;
		}

		private bool TryGetTxChannel (
			UserArgumentValues currentKeywords ,
			out RoutingDevice activeUserData ,
			out TxChannel categoryInstance)
		{
			currentKeywords.GetValueForArgument(txDeviceArg.Name, out string line);
			// An omitted or unreachable TX device yields null and false, which the caller treats
			// as a clear.
			activeUserData = GetOrOpenConnectionToDevice(line); if (activeUserData == null) { categoryInstance = null; return false; }

			currentKeywords.GetInt32ValueForArgument(txChannelArg.Name, out int queryInitialized);
			categoryInstance = activeUserData.DeviceTxChannels.GetChannelByIndex((uint)queryInitialized);
			if ( categoryInstance == null ) { System.Console.WriteLine ( "Failed to recover TX channel of index {0} from {1}",
				queryInitialized , activeUserData ) ; return false ; }
			return true ;
		}

		private bool TryGetRxChannel (
			UserArgumentValues currentKeywords ,
			out RoutingDevice activeUserData ,
			out RxChannel categoryInstance)
		{
			currentKeywords.GetValueForArgument ( rxDeviceArg.Name , out string syncObject ) ;
			activeUserData = GetOrOpenConnectionToDevice ( syncObject ) ;
			if (activeUserData == null) { categoryInstance = null; return false; }

			if ( ! currentKeywords.GetInt32ValueForArgument ( rxChannelArg.Name , out int propStore ) )
			{ System.Console.WriteLine ( "Invalid RX channel index for {0}" , activeUserData ) ; categoryInstance = null ; return false ; }
			categoryInstance = activeUserData.DeviceRxChannels.GetChannelByIndex((uint)propStore);
			if ( categoryInstance == null ) { System.Console.WriteLine ( "Failed to recover RX channel of index {0} from {1}",
				propStore , activeUserData ) ; return false ; }
			return true ;
		}

		private static string DescribeChannel ( RoutingDevice currentKeywords , Channel activeUserData )
		{
			if (currentKeywords == null || activeUserData == null) { return "NULL"; }
			return currentKeywords.Names.ActualName + "\\@" + activeUserData.Name;
		}
	}
}
