/*
 * Range subscription command that picks a run of RX channels on one device. It then either
 * subscribes them in order to a run of TX channels on another device or, when no TX device is
 * named, clears their subscriptions. Channel ranges, batching per device and the -r repetition are
 * handled by the shared subscription base class.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
	internal sealed class RoutingRangeSubscribeCommand : RoutingSubscriptionCommandBase
	{
		// Command-line keywords/switches
		private const string CmdName = "RANGESUBscribe";
		/// <summary>
		/// These names are both the argument names shown in help and the keys used to read values
		/// back from UserArgumentValues.
		/// </summary>
		private const string RxDeviceNameArg = "RXDeviceName";
		private const string FirstRxChannelIndexArg = "FirstRXChannelIndex";
		private const string RxChannelCountArg = "RXChannelCount";
		private const string TxDeviceNameArg = "TXDeviceName";
		private const string FirstTxChannelIndexArg = "FirstTXChannelIndex";
		private const string TxChannelCountArg = "TXChannelCount";
		private const string RepeatArg = "Repeat";

		/// <summary>Gets the command interpreter command instance for this command.</summary>
		public override Cmd Cmd
		{
			get
			{
				// Only the RX device name is required; the first-index and count arguments are
				// optional, and the TX side and repetition come from the -d, -s, -c and -r
				// switches.
				return new Cmd(CmdName,
					"Subscribes a range of RX channels to a TX channel or a range of TX channels",
					Execute,
					new MandatoryArgument(RxDeviceNameArg,
						"Name of the device that hosts the RX channels to be subscribed/unsubscribed."),
					new OptionalArgument(FirstRxChannelIndexArg,
						"Zero-based index of the first RX channel to be subscribed/unsubscribed. Omit to start at the first RX channel."),
					new OptionalArgument(RxChannelCountArg,
						"Number of RX channels to be subscribed/unsubscribed. Omit to exhaust RX channels."),
					new SwitchValueArgument('d', TxDeviceNameArg,
						"Name of the device that hosts the TX channels to be subscribed to. Omit to clear subscriptions of specified RX channels."),
					new SwitchValueArgument('s', FirstTxChannelIndexArg,
						"Zero-based index of the first TX channel to be subscribed to. Omit to start at the first TX channel. Only valid in combination with {0}.",
						TxDeviceNameArg),
					new SwitchValueArgument('c', TxChannelCountArg,
						"Number of TX channels to be subscribed. Omit to exhaust TX channels. Only valid in combination with {0}.",
						TxDeviceNameArg),
					new SwitchArgument('r', RepeatArg,
						"Repeat the sequence of TX channels if a larger number of RX channels is specified.")
				);
			}
		}

		private void Execute ( UserArgumentValues args )
		{
			if (!args.GetValueForArgument(RxDeviceNameArg, out string rxDeviceName)) { return; }
			// The RX device connection is fetched or opened by name, and without it there is
			// nothing to subscribe.
			RoutingDevice rxDevice = GetOrOpenConnectionToDevice(rxDeviceName); if (rxDevice == null) { System.Console.WriteLine("Failed to get or open a connection to \"{0}\".", rxDeviceName); return; }

			// Example: with 8 RX channels, a first index of 2 and a count of 3, this yields
			// channels 2, 3 and 4. A first index of 8, or a count of 7 from index 2, prints an
			// error and yields null.
			RxChannel[] rxChannels = GetChannelRange(args , rxDevice.DeviceRxChannels , FirstRxChannelIndexArg , RxChannelCountArg );
			if (rxChannels == null) { return; }

			// Without a TX device name, the selected RX channels are cleared and the TX switches
			// are never read.
			if (!args.GetValueForArgument(TxDeviceNameArg, out string txDeviceName)) { UnsubscribeChannels(rxChannels); return; }
			RoutingDevice txDevice = GetOrOpenConnectionToDevice(txDeviceName); if (txDevice == null) { System.Console.WriteLine("Failed to get or open a connection to \"{0}\".", txDeviceName); return; }

			TxChannel[] txChannels = GetChannelRange ( args , txDevice.DeviceTxChannels , FirstTxChannelIndexArg , TxChannelCountArg ) ;
			if ( txChannels == null ) return ;

			// Length matching and the -r repetition are decided in SubscribeChannels.
			SubscribeChannels ( rxChannels , txChannels , args.ArgumentIsPresent ( RepeatArg ) ) ;
		}
	}
}
