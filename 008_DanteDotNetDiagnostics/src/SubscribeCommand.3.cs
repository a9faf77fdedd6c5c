/*
 * Sets or clears the subscription of a receiving channel. The RX device and channel must resolve.
 * The TX pair is optional, and when it can't be resolved the request carries the inherited
 * rootAddress instead of a new Subscription. Both sides find their device with
 * GetOrOpenConnectionToDevice and their channel by index in that device's channel collection. One
 * console line says at once whether the request was accepted, and the callback prints another with
 * the outcome.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class SubscribeCommand : ReferenceManager
    {
        public SubscribeCommand() {}

        /// <summary>
        /// The two RX arguments are mandatory, while the two TX arguments are optional.
        /// </summary>
        private static readonly Argument rxDeviceArg =
            new MandatoryArgument("RXDevice", "Name of the receiving (subscribing) device.");

        private static readonly Argument rxChannelArg =
            new MandatoryArgument("RXChannel", "Index of the channel to which the subscription is made.");

        private static readonly Argument txDeviceArg =
            new OptionalArgument("TXDevice", "Name of the transmitting device (omit to clear subscription).");

        private static readonly Argument txChannelArg =
            new OptionalArgument("TXChannel", "Index of the transmitted channel (omit to clear subscription).");

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "SUBscribe",
                    "Subscribes an RX channel to a TX channel; omit TX device/channel to clear RX channel's subscription.",
                    Subscribe,
                    rxDeviceArg,
                    rxChannelArg,
                    txDeviceArg,
                    txChannelArg);
            }
        }

        private void Subscribe(UserArgumentValues args)
        {
            RoutingDevice rxDevice;
            RxChannel rxChannel;
            // Without a resolved RX channel there is nothing to subscribe, so the command stops.
            // The helper prints a message when the channel index doesn't resolve.
            if (!TryGetRxChannel(args, out rxDevice, out rxChannel))
            {
                return;
            }

            RoutingDevice txDevice;
            TxChannel txChannel;
            // Any false return from TryGetTxChannel, whatever its cause, makes the request use
            // rootAddress. Only a fully resolved TX device and channel produce a new Subscription,
            // built from the device's actual name and the channel's name.
            var subscription = TryGetTxChannel(args, out txDevice, out txChannel)
                ? new DanteFacade.Routing.Subscription(
                    txDevice.Names.ActualName,
                    txChannel.Name)
                : rootAddress;

            // When the TX side didn't resolve, the left part reads "NULL", giving for example
            // "NULL -> Mixer\@In 1".
            var description = DescribeChannel(txDevice, txChannel) + " -> " + DescribeChannel(rxDevice, rxChannel);

            var request = new DanteFacade.Routing.SubscriptionRequest(subscription);
            // The callback reports the outcome from WasSuccessful, reusing the description built
            // above, and includes ErrorString on failure.
            request.Callback = completedRequest =>
            {
                if (completedRequest.WasSuccessful)
                {
                    Console.WriteLine(string.Format("Configured {0}", description));

                    return;
                }

                Console.WriteLine(
                    string.Format("Failed to configure {0}: {1}", description, completedRequest.ErrorString));
            };

            // This line reflects only SetSubscription's return value, not whether the subscription
            // was configured.
            Console.WriteLine(rxChannel.SetSubscription(request)
                ? string.Format("Requested {0}", description)
                : string.Format("Failed to request {0}", description));
        }

        private bool TryGetTxChannel(UserArgumentValues args, out RoutingDevice device, out TxChannel channel)
        {
            string deviceName;
            args.GetValueForArgument(txDeviceArg.Name, out deviceName);
            // device stays set even if the channel lookup below fails, so a caller can get a
            // device paired with a null channel.
            device = GetOrOpenConnectionToDevice(deviceName);
            if (device == null)
            {
                channel = null;
                return false;
            }

            int channelIndex;
            args.GetInt32ValueForArgument(txChannelArg.Name, out channelIndex);

            // The int index is cast to uint for the lookup, and a null result means the device has
            // no TX channel at that index.
            channel = device.DeviceTxChannels.GetChannelByIndex((uint)channelIndex);
            if (channel == null)
            {
                Console.WriteLine("Failed to recover TX channel of index {0} from {1}", channelIndex, device);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors TryGetTxChannel for the receive side, using the RX arguments and the device's RX
        /// channel collection.
        /// </summary>
        private bool TryGetRxChannel(UserArgumentValues args, out RoutingDevice device,
            out RxChannel channel)
        {
            string deviceName;
            args.GetValueForArgument(rxDeviceArg.Name, out deviceName);
            device = GetOrOpenConnectionToDevice(deviceName);
            if (device == null)
            {
                channel = null;
                return false;
            }

            int channelIndex;
            args.GetInt32ValueForArgument(rxChannelArg.Name, out channelIndex);

            channel = device.DeviceRxChannels.GetChannelByIndex((uint)channelIndex);
            if (channel == null)
            {
                Console.WriteLine("Failed to recover RX channel of index {0} from {1}", channelIndex, device);
                return false;
            }

            return true;
        }

        private static string DescribeChannel(RoutingDevice device, DanteFacade.Routing.Channel channel)
        {
            if (device == null || channel == null)
            {
                return "NULL";
            }

            return device.Names.ActualName + "\\@" + channel.Name;
        }
    }
}
