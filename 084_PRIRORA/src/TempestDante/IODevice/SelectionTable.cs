/*
 * Keeps the links between a device's channel drivers and its routing channels in step.
 * ConnectConfig pairs drivers with routing channels by position and resets any driver left out of
 * the pairing. It applies only the pairings that change something, then refreshes the names and
 * labels. Last, it recomputes the connection state of each affected network node. JoinPlugin
 * clears every link at once.
 */
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    static class SelectionTable
    {
        public static List<DanteDeviceIO> ConnectConfig<TRoutingChannel>(this IProvidesAudioChannelDrivers audioChannelDriversProvider,
            DeviceChannels<TRoutingChannel> routingChannels, RangeSpecifier danteChannelRangeSpecifier)
            where TRoutingChannel : Channel
        {
            var mappingLookup = new MappingLookup<TRoutingChannel>();
            PriroraAssert.Assert(danteChannelRangeSpecifier != null, "danteChannelRangeSpecifier != null");
            PriroraAssert.Assert(routingChannels != null,            "routingChannels != null");
            PriroraAssert.Assert(audioChannelDriversProvider != null, "audioChannelDriversProvider != null");

            // ToArray takes the selected range once, so its order fixes which routing channel each
            // driver receives.
            var allRoutingChannels = danteChannelRangeSpecifier.SelectRange(routingChannels.AllChannels).ToArray();
            
            // Zip pairs the two sequences by position and stops at the shorter one. With 3
            // selected routing channels and 2 mapped drivers, only 2 mappings exist. ToDictionary
            // throws if the same driver appears twice.
            mappingLookup.mappings = allRoutingChannels
                .Zip(audioChannelDriversProvider.RoutingMappedChannels, (routingChannel, danteDeviceIo) => new { routingChannel, danteDeviceIo })
                .ToDictionary(a => a.danteDeviceIo, a => a.routingChannel);

            var changedChannels = new List<DanteDeviceIO>();

            // Every driver outside the mapping is reset and reported as changed, even one that had
            // no routing channel before.
            foreach (var danteDeviceIo in audioChannelDriversProvider.AllChannels.Where(mappingLookup.IsUnmapped))
            {
                danteDeviceIo.RoutingChannel = null;
                danteDeviceIo.NetComponents.First().IsConnected = false;

                (danteDeviceIo as INamed)?.UnregisterForLabelChanges();
                changedChannels.Add(danteDeviceIo);
            }

            // Only mappings that alter a driver's routing channel are applied. Running again with
            // the same inputs therefore reports just the unmapped drivers.
            foreach (var mapping in mappingLookup.mappings.Where(entry => entry.Key.RoutingChannel != entry.Value))
            {
                var danteDeviceIo = mapping.Key;

                danteDeviceIo.RoutingChannel = mapping.Value;
                danteDeviceIo.NetComponents.First().IsConnected = true;

                (danteDeviceIo as INamed)?.RegisterForLabelChanges();
                changedChannels.Add(danteDeviceIo);
            }

            // Names and labels are refreshed on all named drivers, not only the changed ones.
            foreach (var namedChannelDriver in audioChannelDriversProvider.AllChannels.OfType<INamed>())
            {
                namedChannelDriver.RefreshName();
                namedChannelDriver.RefreshLabel();
            }
            
            // Each distinct network node of the changed drivers is visited once. A node whose
            // subcomponents are partly connected keeps its current IsConnected value.
            foreach (var node in changedChannels.Select(c => c.NetIO)
                .GroupBy(io => io.NetID)
                .Select(group => group.First()))
            {
                if (node.SubDomains.All(component => component.IsConnected))
                    node.IsConnected = true;
                else if (node.SubDomains.All(component => !component.IsConnected))
                    node.IsConnected = false;
            }
            return changedChannels;
        }

        /// <summary>
        /// Returns the drivers that had a routing channel, after clearing it. Unlike ConnectConfig,
        /// it leaves the connection flags and label registrations untouched.
        /// </summary>
        public static List<DanteDeviceIO> JoinPlugin(
            this IProvidesAudioChannelDrivers audioChannelDriversProvider)
        {
            PriroraAssert.Assert(audioChannelDriversProvider != null, "audioChannelDriversProvider != null");

            var mappedChannels = audioChannelDriversProvider.AllChannels.Where(channel => channel.RoutingChannel != null).ToList();

            foreach (var channelDriver in mappedChannels)
            {
                channelDriver.RoutingChannel = null;
            }

            return mappedChannels;
        }

        /// <summary>
        /// The mappings field must be assigned before IsUnmapped is used as a filter predicate.
        /// </summary>
        sealed class MappingLookup<T0>
            where T0 : Channel
        {
            public Dictionary<DanteDeviceIO, T0> mappings;

            internal bool IsUnmapped(DanteDeviceIO channelDriver)
            {
                return !mappings.ContainsKey(channelDriver);
            }
        }
    }
}
