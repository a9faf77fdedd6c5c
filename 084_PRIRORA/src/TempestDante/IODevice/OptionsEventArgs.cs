/*
 * Extension methods that bring a device's audio channel drivers in line with its routing channels.
 * RemoveMenuItem pairs the selected range of routing channels with the routing-mapped device
 * channels by position. It unroutes every channel left out of that pairing and routes the paired
 * channels whose routing channel changed. It then refreshes names and labels and recomputes the
 * connection state of the affected Io domains, and returns the changed channels. JoinPane clears
 * routing from every routed channel and returns the channels it cleared.
 */
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    static class OptionsEventArgs
    {
        public static List<DanteDeviceIO> RemoveMenuItem<TRoutingChannel>(this
            IProvidesAudioChannelDrivers audioChannelDriversProvider,
            DeviceChannels<TRoutingChannel> routingChannels,
            RangeSpecifier danteChannelRangeSpecifier) where TRoutingChannel : Channel
        {
            PriroraAssert.Assert(danteChannelRangeSpecifier != null, "danteChannelRangeSpecifier != null");
            PriroraAssert.Assert(routingChannels != null, "routingChannels != null");
            PriroraAssert.Assert(audioChannelDriversProvider != null, "audioChannelDriversProvider != null");
            var routingChannelsInRange = danteChannelRangeSpecifier.SelectRange(routingChannels.AllChannels).ToArray();

            // Zip pairs the two sequences by position and stops at the shorter one. For example, 8
            // routing channels in range and 6 mapped device channels give 6 pairs. ToDictionary
            // throws if the same device channel appears twice.
            Dictionary<DanteDeviceIO, TRoutingChannel> channelMap = routingChannelsInRange
                .Zip(audioChannelDriversProvider.RoutingMappedChannels, (routingChannel, deviceChannel) => new DeploymentSet<TRoutingChannel, DanteDeviceIO>(routingChannel, deviceChannel))
                .ToDictionary(item => item.channelDriver, item => item.routingChannel);

            var affectedIOs = new List<DanteDeviceIO>();

            // Every channel outside the map is unrouted and reported as affected, including
            // channels that had no routing channel already.
            foreach (var cd in audioChannelDriversProvider.AllChannels.Where(channel => !channelMap.ContainsKey(channel)))
            {
                cd.RoutingChannel = null;

                // Update component
                Component component = cd.NetComponents.FirstOrDefault();
                if (component != null)
                    component.IsConnected = false;

                (cd as INamed)?.UnregisterForLabelChanges();

                affectedIOs.Add(cd);
            }

            // This query is lazy. Each pair is tested just before its own assignment in the loop
            // below, and pairs already routed to their mapped channel are neither changed nor
            // reported.
            var routedDeviceChannels = channelMap
                .Where(wd => wd.Key.RoutingChannel != wd.Value);

            foreach (var newlyRoutedPair in routedDeviceChannels)
            {
                DanteDeviceIO dc = newlyRoutedPair.Key;
                TRoutingChannel cl = newlyRoutedPair.Value;

                dc.RoutingChannel = cl;

                // Update component
                Component component = dc.NetComponents.FirstOrDefault();
                if (component != null)
                    component.IsConnected = true;

                (dc as INamed)?.RegisterForLabelChanges();

                affectedIOs.Add(dc);
            }

            // Ensure any channels that implement INamed have their names & labels refreshed.
            foreach (INamed refreshableLabel in audioChannelDriversProvider.AllChannels.OfType<INamed>())
            {
                refreshableLabel.RefreshName();
                refreshableLabel.RefreshLabel();
            }

            // Update enabled state of Io domains.
            IEnumerable<Io> affectedNetIOs = affectedIOs
                .Select(deviceIO => deviceIO.NetIO)
                .GroupBy(netIO => netIO.NetID)
                .Select(group => group.First());

            foreach (Io netIO in affectedNetIOs)
            {
                // A parent becomes connected when all its subdomains are connected, including when
                // it has none, and disconnected when none are connected. A mixed set, such as 2 of
                // 3 connected, leaves its state unchanged.
                if (netIO.SubDomains.All(domain => domain.IsConnected))
                    netIO.IsConnected = true;
                else if (netIO.SubDomains.All(domain => !domain.IsConnected))
                    netIO.IsConnected = false;
            }

            return affectedIOs;
        }
        public static List<DanteDeviceIO> JoinPane(this IProvidesAudioChannelDrivers audioChannelDriversProvider)
        {
            PriroraAssert.Assert(audioChannelDriversProvider != null, "audioChannelDriversProvider != null");

            // ToList captures the routed channels before any is cleared, so the returned list
            // holds exactly the channels that were routed. Unlike RemoveMenuItem, this does not
            // touch components, label registration or Io state.
            List<DanteDeviceIO> routedDeviceChannels = audioChannelDriversProvider.AllChannels.Where(channel => channel.RoutingChannel != null).ToList();

            foreach (DanteDeviceIO deviceChannel in routedDeviceChannels)
            {
                deviceChannel.RoutingChannel = null;
            }

            return routedDeviceChannels;
        }
    }
}
