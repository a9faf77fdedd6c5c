/*
 * Prints the device channel subscriptions held by the client's device channel subscriber, narrowed
 * by optional filters. Single-letter switches select channel types and receive statuses, and an
 * optional argument gives all or part of a device name. Each filter that is present adds a Where
 * clause to a lazy query, so a subscription must pass every active filter. Within one switch
 * group, any one of the listed values is enough.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.UtilsLib;
using Utils;

namespace DanteDotNet.Diagnostics
{
   internal sealed class PrintDeviceSubscriptionsCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
   {
      const string DeviceArgName = "device";

      public PrintDeviceSubscriptionsCommand()
        : base()
      {
      }

      /// <summary>
      /// Maps each switch letter to one channel type. These letters and those of rxStatusSwitches
      /// all become arguments of the same command.
      /// </summary>
      static readonly EnumSwitchArgumentsHelper<ChannelType> channelSwitches = new EnumSwitchArgumentsHelper<ChannelType>(new Dictionary<char, ChannelType> {{'k', ChannelType.KeepAlive},
{'m', ChannelType.Monitoring},
{'s', ChannelType.Status},
{'c', ChannelType.Control},
{'l', ChannelType.Local},
{'b', ChannelType.Broadcast},
{'v', ChannelType.VendorBroadcast},
{'e', ChannelType.Metering},
{'a', ChannelType.Serial}});
      /// <summary>
      /// Maps switch letters to receive statuses, with flag-style and state-style values side by
      /// side. A subscription matches only when its RxStatus equals one of the chosen values
      /// exactly.
      /// </summary>
      static readonly EnumSwitchArgumentsHelper<RxStatus> rxStatusSwitches = new EnumSwitchArgumentsHelper<RxStatus>(new Dictionary<char, RxStatus> {{'o', RxStatus.kRxResultFlagTxEqualsRx},
{'i', RxStatus.kRxResultFlagSubscribed},
{'t', RxStatus.kRxResultFlagSpecificFlowsFailed},
{'n', RxStatus.kRxResultFlagMaxChannelsReached},
{'z', RxStatus.kSubscribed},
{'p', RxStatus.kSubscribing},
{'r', RxStatus.kUnsubscribed},
{'x', RxStatus.kMaximumChannelsReached},
{'u', RxStatus.kRxSubscriptionIncompatible},
{'d', RxStatus.kRxSubscriptionInProgress}});

      
      /// <summary>
      /// Builds the arguments in a fixed order: the device name first, then one switch per channel,
      /// then one per receive status.
      /// </summary>
      static IEnumerable<Argument> CreateArguments()
      {
         yield return new OptionalArgument(DeviceArgName, "Whole or partial device name to filter by.");
         foreach (var argument in channelSwitches.BuildArguments(channel => $"Filter by the {channel} channel."))
            yield return argument;
         foreach (var argument in rxStatusSwitches.BuildArguments(status => $"Filter by the {status} receive status."))
            yield return argument;
      }


      public override CmdBase Cmd { get { return new Cmd("PrintDevice", "Print device ConMon channel subscriptions; omit switches to print all subscribed channels.", PrintSubscriptions, CreateArguments().ToArray()); } }

      void PrintSubscriptions(UserArgumentValues args)
      {
         var filter = new SwitchFilter();
           
         var subscriptions = ConMonClient.DeviceChannelSubscriber.AllSubscriptions.AsEnumerable();

         filter.Channels = channelSwitches.GetPresentEnumEntries(args);
         // An empty array means no channel switch was given, so no channel filter is added. For
         // example, switches s and c keep only Status or Control subscriptions.
         if (filter.Channels.Length > 0)
         {
            Console.WriteLine("Filtering by ConMon channel {0}.", filter.Channels.AsString(false, false, " "));
            subscriptions = subscriptions.Where(filter.MatchesChannel);
         }


         filter.RxStatuses = rxStatusSwitches.GetPresentEnumEntries(args);
         if (filter.RxStatuses.Length > 0)
         {
            Console.WriteLine("Filtering by rx status {0}.", filter.RxStatuses.AsString(false, false, " "));
            subscriptions = subscriptions.Where(filter.MatchesRxStatus);
         }

         string deviceName;
         if (args.GetValueForArgument(DeviceArgName, out deviceName))
         {
            var nameFilter = new DeviceNameFilter();
            Console.WriteLine("Filtering by device name {0}.", deviceName);
            // Both the argument and each device name are lowercased, which makes the test a
            // case-insensitive substring match. For example, "amp" matches "StageAmp-2".
            nameFilter.LowerName = deviceName.ToLower();
            Func<ClientSubscription, bool> matchesName = nameFilter.Matches;
            subscriptions = subscriptions.Where(matchesName);
         }
            // ToArray runs the whole chained query once, after all filters have been added.
            SubscriptionsPrinter.Print(subscriptions.ToArray());
      }

      /// <summary>
      /// Carries the chosen values so that its methods can serve as Where predicates. Each array is
      /// set before its predicate is added to the query.
      /// </summary>
      sealed class SwitchFilter
      {
         internal bool MatchesChannel(ClientSubscription subscription) {
            return Channels.Contains(subscription.Channel);
         }

         internal bool MatchesRxStatus(ClientSubscription subscription) {
            return RxStatuses.Contains(subscription.RxStatus);
         }

         public ChannelType[] Channels;
         public RxStatus[] RxStatuses;
      }

      sealed class DeviceNameFilter
      {
         internal bool Matches(ClientSubscription subscription) {
            return subscription.DeviceName.ToLower().Contains(LowerName);
         }

         public string LowerName;
      }
   }
}
