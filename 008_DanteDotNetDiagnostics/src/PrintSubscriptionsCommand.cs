/*
 * Defines the "Print" command, whose arguments are an optional device filter plus one
 * single-letter switch per channel type and per receive status. The handler starts from all
 * configured channel subscriptions, narrows them by any channel switches, then any status
 * switches, then the device filter, printing one line per active filter, and hands the resulting
 * array to ImageTable.AddWindow. Filters of different kinds combine as AND, while switches of the
 * same kind combine as OR, so giving no switches and no device keeps every subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class PrintSubscriptionsCommand : Command
    {
        /// <summary>
        /// Used both to declare the argument and to read its value back, so the two uses must stay
        /// the same string.
        /// </summary>
        private const string deviceArgName = "device";

        public PrintSubscriptionsCommand()
            : base()
        {
        }

        /// <summary>
        /// Each letter becomes a switch that selects one channel type; these letters and those in
        /// rxStatusSwitches are all distinct, as both sets become switches of the same command.
        /// </summary>
        private static readonly EnumSwitchArgumentsHelper<ChannelType> channelSwitches =
                    new EnumSwitchArgumentsHelper<ChannelType>(new Dictionary<char, ChannelType>
                                                               {
                                                                       { 'k', ChannelType.ClockControl }, 
                                                                       { 'm', ChannelType.DeviceMonitoring },
                                                                       { 's', ChannelType.Status },
                                                                       { 'c', ChannelType.Control },
                                                                       { 'l', ChannelType.Latency },
                                                                       { 'b', ChannelType.Broadcast },
                                                                       { 'v', ChannelType.PacketLoss },
                                                                       { 'e', ChannelType.Ethernet },
                                                                       { 'a', ChannelType.AttributesMonitoring }
                                                               });

        private static readonly EnumSwitchArgumentsHelper<RxStatus> rxStatusSwitches =
                    new EnumSwitchArgumentsHelper<RxStatus>(new Dictionary<char, RxStatus>
                                                                {
                                                                        { 'o', RxStatus.ChannelNotFound }, 
                                                                        { 'i', RxStatus.Blocked },
                                                                        { 't', RxStatus.BadChannelKind },
                                                                        { 'n', RxStatus.NotSubscribed },
                                                                        { 'z', RxStatus.Unresolved },
                                                                        { 'p', RxStatus.Resolving },
                                                                        { 'r', RxStatus.Resolved },
                                                                        { 'x', RxStatus.Timedout },
                                                                        { 'u', RxStatus.SubscriptionPending },
                                                                        { 'd', RxStatus.Subscribed }
                                                                });

        /// <summary>
        /// Yields the device argument first, then the channel switches, then the status switches;
        /// Cmd turns the sequence into an array.
        /// </summary>
        private static IEnumerable<Argument> PrintArguments()
        {
            yield return new OptionalArgument(deviceArgName, "Whole or partial device name to filter by.");

            // Descriptions come from the enum value, e.g. the 'l' switch gets "Filter by the
            // Latency channel."
            foreach (SwitchArgument arg in channelSwitches.BuildArguments(channel => string.Format("Filter by the {0} channel.", channel))) yield return arg;

            foreach (SwitchArgument arg in rxStatusSwitches.BuildArguments(status => string.Format("Filter by the {0} receive status.", status))) yield return arg;
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("Print", "Print ConMon channel subscriptions; omit switches to print all subscribed channels.",
                    PrintSubscriptions, PrintArguments().ToArray());
            }
        }

        private void PrintSubscriptions(UserArgumentValues args)
        {
            // Each Where below is lazy, so nothing is filtered until ToArray at the end.
            IEnumerable<ClientSubscription> subscriptions = Client.ConfiguredChannelSubscriptions
                .AllSubscriptions
                .AsEnumerable();

            ChannelType[] channels = channelSwitches.GetPresentEnumEntries(args);
            if (channels.Length > 0)
            {
                Console.WriteLine("Filtering by ConMon channel {0}.", channels.AsString(false, false, " "));

                // A subscription passes if its channel equals any switch given, e.g. with the 'l'
                // and 's' switches both Latency and Status subscriptions stay.
                subscriptions = subscriptions.Where(subscription => channels.Contains(subscription.Channel));
            }

            RxStatus[] rxStatuses = rxStatusSwitches.GetPresentEnumEntries(args);
            if (rxStatuses.Length > 0)
            {
                Console.WriteLine("Filtering by rx status {0}.", rxStatuses.AsString(false, false, " "));

                // Applied on top of the channel filter: with 'l' and 'r', only Latency
                // subscriptions whose status is Resolved remain.
                subscriptions = subscriptions.Where(subscription => rxStatuses.Contains(subscription.RxStatus));
            }

            string deviceFilter;
            if (args.GetValueForArgument(deviceArgName, out deviceFilter))
            {
                Console.WriteLine("Filtering by device name {0}.", deviceFilter);

                // Both sides are lowered so the match ignores case: a filter of "AMP" keeps a
                // device named "stageamp2". The filter is lowered once, outside the lambda.
                string lowerDeviceFilter = deviceFilter.ToLower();
                subscriptions = subscriptions.Where(subscription => subscription.DeviceName.ToLower().Contains(lowerDeviceFilter));
            }

            ImageTable.AddWindow(subscriptions.ToArray());
        }
    }
}
