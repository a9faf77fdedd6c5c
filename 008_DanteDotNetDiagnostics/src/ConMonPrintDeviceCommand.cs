/*
 * Defines the PrintDevice command, which lists per-device ConMon channel subscriptions after
 * optional filtering. One-letter switches, built from two static character-to-enum tables, select
 * channels and receive statuses, and an optional device argument filters by name. The handler
 * chains the filters onto the subscription sequence, announces each active filter on the console,
 * and then hands the resulting array to ReferenceLoader.GenerateAspect.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using System.Collections.Generic;
using System;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.DanteAPI;
using DanteFacade;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Command to print device ConMon channel subscriptions.
    /// </summary>
    internal sealed class ConMonPrintDeviceCommand : ConMonCommand
    {
        private const string DeviceArgumentName = "device";
        public ConMonPrintDeviceCommand()
        {
        }

        /// <summary>
        /// The letters in this table and in the receive-status table below are all distinct, which
        /// keeps the two switch groups apart in one argument list.
        /// </summary>
        private static readonly EnumSwitchArgumentsHelper<ChannelType> channelSwitches
            = new EnumSwitchArgumentsHelper<ChannelType>(
                   new Dictionary<char, ChannelType>
                   {
                    {'k', ChannelType.Clock},
                    {'m', ChannelType.Command},
                    {'s', ChannelType.Status},
                    {'c', ChannelType.Control},
                    {'l', ChannelType.Latency},
                    {'b', ChannelType.Broadcast},
                    {'v', ChannelType.Video},
                    {'e', ChannelType.Event},
                    {'a', ChannelType.Command2}
                   });

        private static readonly EnumSwitchArgumentsHelper<RxStatus> rxStatusSwitches
            = new EnumSwitchArgumentsHelper<RxStatus>(
                   new Dictionary<char, RxStatus>
                   {
                    {'o', RxStatus.PrimaryAndSecondary},
                    {'i', RxStatus.SecondaryOnly},
                    {'t', RxStatus.Requested},
                    {'n', RxStatus.PrimaryOnly},
                    {'z', RxStatus.None},
                    {'p', RxStatus.NotConfigured},
                    {'r', RxStatus.NotOperating},
                    {'x', RxStatus.NotOperatingKnockingUp},
                    {'u', RxStatus.InProgress},
                    {'d', RxStatus.Failed}
                   });

        /// <summary>
        /// Yields the device argument first, then the channel switches and the receive-status
        /// switches built by the helpers. Each switch gets its help text from the given lambda, for
        /// example "Filter by the Clock channel." for k.
        /// </summary>
        private static IEnumerable<Argument> GetArguments()
        {
            yield return new OptionalArgument(DeviceArgumentName, "Whole or partial device name to filter by.");
            foreach (var arg in channelSwitches.BuildArguments(
                                             channel => $"Filter by the {channel} channel."))
            {
                yield return arg;
            }

            foreach (var arg in rxStatusSwitches.BuildArguments(
                                             status => $"Filter by the {status} receive status."))
            {
                yield return arg;
            }
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("PrintDevice",
                               "Print device ConMon channel subscriptions; omit switches to print all subscribed channels.",
                               PrintSubscriptions,
                               GetArguments().ToArray());
            }
        }


        private void PrintSubscriptions(UserArgumentValues args)
        {
            // The filters below are added as deferred Where clauses and run only when ToArray is
            // called at the end.
            var subscriptions = ConMonClient.DeviceChannelSubscriber.AllSubscriptions.AsEnumerable();
            var channels = channelSwitches.GetPresentEnumEntries(args);
            // When no channel switch is set, the array is empty and every channel passes, which
            // matches the help text about omitting switches.
            if (channels.Length > 0)
            {
                Console.WriteLine("Filtering by ConMon channel {0}.",
                                  channels.AsString(
                                                unique: false,
                                                usePlus: false,
                                                separator: " "));
                // Channel switches combine as OR within their group, and the status and name
                // filters that follow combine with them as AND. For example, k and s with o keep
                // Clock or Status subscriptions whose receive status is PrimaryAndSecondary.
                subscriptions = subscriptions.Where(subscription => channels.Contains(subscription.Channel));
            }

            var statuses = rxStatusSwitches.GetPresentEnumEntries(args);
            if (statuses.Length > 0)
            {
                Console.WriteLine("Filtering by rx status {0}.",
                                  statuses.AsString(
                                                unique: false,
                                                usePlus: false,
                                                separator: " "));
                subscriptions = subscriptions.Where(subscription => statuses.Contains(subscription.RxStatus));
            }

            // The device filter is a case-insensitive substring match, so "stage" keeps a
            // subscription on "Stage-Box-1".
            if (args.GetValueForArgument(DeviceArgumentName,
                                         out string deviceName))
            {
                Console.WriteLine($"Filtering by device name {deviceName}.");
                var lowerDeviceName = deviceName.ToLower();
                subscriptions = subscriptions.Where(subscription => subscription.DeviceName.ToLower().Contains(lowerDeviceName));
            }

            // ToArray runs all the chained filters once, so the callee receives the result fixed
            // at this point.
            ReferenceLoader.GenerateAspect(subscriptions.ToArray());
        }
    }
}
