/*
 * Implements the RANGESUBscribe command, which subscribes a contiguous range of RX channels on one
 * device to a range of TX channels on another, or clears those RX subscriptions when no TX device
 * is given. ProjectConverter parses arguments and opens device connections. The abstract
 * ReferenceManager base supplies the shared steps: JoinServer picks a channel range from a start
 * index and count, ResolveIcon clears subscriptions, and AddPlugin pairs RX with TX channels one
 * to one, optionally cycling the TX list. Each subscription request carries a callback that prints
 * failures.
 */
using System;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ProjectConverter : ReferenceManager
    {
        public ProjectConverter()
        {
        }

        public override Cmd Cmd => new Cmd(CommandName,
            @"Subscribes a range of RX channels to a TX channel or a range of TX channels",
            SubscribeRange,
            new MandatoryArgument(RxDeviceNameArgument, @"Name of the device that hosts the RX channels to be subscribed/unsubscribed."),
            new OptionalArgument(FirstRxChannelIndexArgument, @"Zero-based index of the first RX channel to be subscribed/unsubscribed. Omit to start at the first RX channel."),
            new OptionalArgument(RxChannelCountArgument, @"Number of RX channels to be subscribed/unsubscribed. Omit to exhaust RX channels."),
            new SwitchValueArgument('d', TxDeviceNameArgument, @"Name of the device that hosts the TX channels to be subscribed to. Omit to clear subscriptions of specified RX channels."),
            new SwitchValueArgument('s', FirstTxChannelIndexArgument, @"Zero-based index of the first TX channel to be subscribed to. Omit to start at the first TX channel. Only valid in combination with {0}.", TxDeviceNameArgument),
            new SwitchValueArgument('c', TxChannelCountArgument, @"Number of TX channels to be subscribed. Omit to exhaust TX channels. Only valid in combination with {0}.", TxDeviceNameArgument),
            new SwitchArgument('r', RepeatArgument, @"Repeat the sequence of TX channels if a larger number of RX channels is specified."));

        /// <summary>
        /// The RX device and its range are resolved and checked before any TX argument is read;
        /// every failed step returns before ResolveIcon or AddPlugin, so no subscription is
        /// changed.
        /// </summary>
        private void SubscribeRange(UserArgumentValues args)
        {
            if (!args.GetValueForArgument(RxDeviceNameArgument, out string rxDeviceName))
                return;

            RoutingDevice rxDevice = GetOrOpenConnectionToDevice(rxDeviceName);

            if (rxDevice == null)
            {
                Console.WriteLine(@"Failed to get or open a connection to ""{0}"".", rxDeviceName);
                return;
            }

            RxChannel[] rxChannels = JoinServer(args, rxDevice.DeviceRxChannels, FirstRxChannelIndexArgument, RxChannelCountArgument);

            if (rxChannels == null)
                return;

            // Without a TX device name the command switches to clearing the selected RX channels,
            // and the TX start, count and repeat arguments are never read.
            if (!args.GetValueForArgument(TxDeviceNameArgument, out string txDeviceName))
            {
                ResolveIcon(rxChannels);
                return;
            }

            RoutingDevice txDevice = GetOrOpenConnectionToDevice(txDeviceName);

            if (txDevice == null)
            {
                Console.WriteLine(@"Failed to get or open a connection to ""{0}"".", txDeviceName);
                return;
            }

            // The TX range follows the same start and count rules as the RX range.
            TxChannel[] txChannels = JoinServer(args, txDevice.DeviceTxChannels, FirstTxChannelIndexArgument, TxChannelCountArgument);

            if (txChannels == null)
                return;

            AddPlugin(rxChannels, txChannels, args.ArgumentIsPresent(RepeatArgument));
        }

        private const string CommandName = "RANGESUBscribe";
        private const string RxDeviceNameArgument = "RXDeviceName";
        private const string FirstRxChannelIndexArgument = "FirstRXChannelIndex";
        private const string RxChannelCountArgument = "RXChannelCount";
        private const string TxDeviceNameArgument = "TXDeviceName";
        private const string FirstTxChannelIndexArgument = "FirstTXChannelIndex";
        private const string TxChannelCountArgument = "TXChannelCount";
        private const string RepeatArgument = "Repeat";
    }

    internal abstract class ReferenceManager : Command
    {
        protected ReferenceManager()
        {
        }

        /// <summary>
        /// A subscription with null device and channel names; ResolveIcon sends it to each RX
        /// channel to unsubscribe it.
        /// </summary>
        protected static readonly Subscription rootAddress = new Subscription(null, null);

        /// <summary>
        /// Returns the selected channels, or null after printing a message when the range does not
        /// fit. Example with 8 channels: start 6 and no count gives channels 6 and 7; start 6 with
        /// count 4 takes only 2, which differs from 4, so it returns null.
        /// </summary>
        protected static TChannel[] JoinServer<TChannel>(UserArgumentValues args, DeviceChannels<TChannel> channels, string firstIndexArgument, string countArgument)
            where TChannel : Channel
        {
            // When the helper returns false, the range starts at the first channel.
            if (!args.GetUInt32ValueForArgument(firstIndexArgument, out uint firstIndex))
                firstIndex = 0;

            TChannel[] allChannels = channels.AllChannels;

            // Rejects a start at or past the end, which also rejects every start on a device with
            // no channels.
            if (allChannels.Length <= firstIndex)
            {
                Console.WriteLine(@"Insufficient channels ({0}) to start at index {1}.", allChannels.Length, firstIndex);
                return null;
            }

            var selected = allChannels.Skip((int)firstIndex);

            if (args.GetUInt32ValueForArgument(countArgument, out uint count))
            {
                TChannel[] range = selected.Take((int)count).ToArray();

                // Take silently returns fewer items when the range runs past the end, so the
                // length check is what catches a short range; a count of zero passes and yields an
                // empty range.
                if (range.Length != count)
                {
                    Console.WriteLine(@"Insufficient channels ({0}) to start at index {1} and take a range of {2}.", allChannels.Length, firstIndex, count);
                    return null;
                }

                selected = range;
            }

            return selected.ToArray();
        }

        protected static void ResolveIcon(RxChannel[] rxChannels)
        {
            // Builds the message's device list from the distinct host devices, skipping channels
            // that have no host device.
            string deviceNames = rxChannels
                .Select(channel => channel.HostDevice)
                .WhereNotNull()
                .Distinct()
                .Select(device => device.Names.ProvisionalName)
                .AsString(false, true, @" ");

            Console.WriteLine(@"Unsubscribing {0} channels at {1}.", rxChannels.Length, deviceNames);

            foreach (RxChannel rxChannel in rxChannels)
            {
                rxChannel.SetSubscription(CreateSubscriptionRequest(rootAddress));
            }
        }

        /// <summary>
        /// Equal lengths pair RX and TX directly; unequal lengths need repeat, otherwise a failure
        /// is printed and nothing is subscribed.
        /// </summary>
        protected static void AddPlugin(RxChannel[] rxChannels, TxChannel[] txChannels, bool repeat = false)
        {
            if (txChannels.Length == rxChannels.Length)
            {
                SubscribeOneToOne(rxChannels, txChannels);
                return;
            }

            if (repeat)
            {
                // One extra repetition makes the TX sequence at least as long as the RX array.
                // Example: 5 RX and 2 TX give 5/2+1 = 3 repetitions, 6 TX items, and Zip uses T0
                // T1 T0 T1 T0; with 2 RX and 5 TX it gives 1 repetition and only the first 2 TX
                // channels are used.
                int repetitions = rxChannels.Length / txChannels.Length + 1;
                var repeatedTxChannels = Enumerable.Repeat(txChannels, repetitions).SelectMany(sequence => sequence);

                SubscribeOneToOne(rxChannels, repeatedTxChannels);
                return;
            }

            Console.WriteLine(@"FAILED: RX and TX channel range lengths do not match ({0} vs {1}) and a repeated TX channel sequence was not requested, so can not perform subscriptions.",
                rxChannels.Length, txChannels.Length);
        }

        /// <summary>
        /// Zip stops at the shorter sequence, and the TX requests are built lazily, so only TX
        /// channels that get paired are turned into subscriptions.
        /// </summary>
        private static void SubscribeOneToOne(RxChannel[] rxChannels, System.Collections.Generic.IEnumerable<TxChannel> txChannels)
        {
            Console.WriteLine(@"Subscribing {0} RX channels one-to-one with specified TX channels.", rxChannels.Length);

            // A TX channel without a host device throws here mid-loop, after the earlier RX
            // channels have already been sent their requests.
            foreach (var pair in rxChannels.Zip(txChannels.Select(CreateSubscriptionRequest), (a, b) => new BitmapResolver<RxChannel, SubscriptionRequest>(a, b)))
            {
                pair.rxChannel.SetSubscription(pair.subscriptionRequest);
            }
        }

        /// <summary>
        /// Every request, including the clearing ones, reports through ReportSubscriptionResult.
        /// </summary>
        private static SubscriptionRequest CreateSubscriptionRequest(Subscription subscription)
        {
            return new SubscriptionRequest(subscription)
            {
                Callback = ReportSubscriptionResult
            };
        }

        private static SubscriptionRequest CreateSubscriptionRequest(TxChannel txChannel)
        {
            return CreateSubscriptionRequest(CreateSubscription(txChannel));
        }

        /// <summary>
        /// The subscription names the TX channel by its host device's provisional name and the
        /// channel name, so a channel without a host device cannot be expressed and throws.
        /// </summary>
        private static Subscription CreateSubscription(TxChannel txChannel)
        {
            RoutingDevice hostDevice = txChannel.HostDevice;

            if (hostDevice == null)
                throw new ArgumentException(@"Provided TX channel has no host device", nameof(txChannel));

            return new Subscription(hostDevice.Names.ProvisionalName, txChannel.Name);
        }

        private static void ReportSubscriptionResult(SubscriptionRequest request)
        {
            // Only failures are printed; successful requests produce no output.
            if (request.WasSuccessful == false)
            {
                Console.WriteLine(@"Error configuring subscription: {0}.", request.ErrorString);
            }
        }
    }
}
