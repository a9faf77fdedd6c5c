/*
 * Reconciles a provider's channel drivers with the routing channels picked from a device's channel
 * list, pairing the picked channels in order with the provider's routing-mapped drivers. Drivers
 * left unpaired lose their channel, are marked disconnected and stop following label changes.
 * Drivers whose pairing changed take the new channel, are marked connected and start following
 * labels. Afterwards every named driver refreshes its name and label, and each distinct network IO
 * that was touched gets its connection flag set from its sub-domains. The second method only
 * detaches every driver that still holds a channel, and both methods return the drivers they
 * changed.
 */
namespace TempestDante.IODevice
{
    using System.Collections.Generic;
    using System.Linq;

    using DanteFacade.Routing;

    using PRIRORA.DanteDotNet.Routing;

    using PRIRORA.SolraLor.Domains;

    using PRIRORA.TempestDante;
    using PRIRORA.TempestDante.IODevice;

    using PRIRORA.UtilsLib;

    internal static class ChannelDriverExtensions
    {
        public static List<DanteDeviceIO> RemoveDanteChannels<TRoutingChannel>(
            this IProvidesAudioChannelDrivers audioChannelDriversProvider,
            DeviceChannels<TRoutingChannel> routingChannels,
            RangeSpecifier danteChannelRangeSpecifier)
            where TRoutingChannel : DanteFacade.Routing.Channel
        {
#pragma warning disable IDE1006 // Naming Styles
            PriroraAssert.Assert(danteChannelRangeSpecifier != null, nameof(danteChannelRangeSpecifier) + " != null");
            PriroraAssert.Assert(routingChannels != null, nameof(routingChannels) + " != null");
            PriroraAssert.Assert(audioChannelDriversProvider != null, nameof(audioChannelDriversProvider) + " != null");

            // The range specifier decides which routing channels take part; the result is
            // materialised once so the Zip below walks a fixed sequence.
            TRoutingChannel[] subscribedRoutingChannels =
                danteChannelRangeSpecifier.SelectRange(routingChannels.AllChannels).ToArray();

            // Zip stops at the shorter sequence, so with 8 picked channels and 6 mapped drivers
            // only 6 pairs form, and the last 2 channels stay unassigned. ToDictionary throws if
            // the same driver appears twice in RoutingMappedChannels.
            Dictionary<DanteDeviceIO, TRoutingChannel> mapping =
                subscribedRoutingChannels.Zip(
                    audioChannelDriversProvider.RoutingMappedChannels,
                    (rc, cd) => new { channelDriver = cd, routingChannel = rc })
                .ToDictionary(a => a.channelDriver, a => a.routingChannel);

            List<DanteDeviceIO> affectedIODevices = new List<DanteDeviceIO>();

            // Every driver missing from the mapping is cleared and reported, even one that had no
            // channel before, including drivers that are not in RoutingMappedChannels.
            foreach (DanteDeviceIO ioDevice in audioChannelDriversProvider.AllChannels.Where(cd => !mapping.ContainsKey(cd)))
            {
                ioDevice.RoutingChannel = null;
                // Only the first net component's flag is changed, and First throws if
                // NetComponents is empty.
                ioDevice.NetComponents.First().IsConnected = false;

                if (ioDevice is INamed namedDevice)
                {
                    namedDevice.UnregisterForLabelChanges();
                }

                affectedIODevices.Add(ioDevice);
            }

            // Pairs whose driver already holds that channel are skipped, so unchanged drivers are
            // not re-registered or reported.
            foreach (KeyValuePair<DanteDeviceIO, TRoutingChannel> kvp in mapping.Where(kvp => kvp.Key.RoutingChannel != kvp.Value))
            {
                DanteDeviceIO ioDevice = kvp.Key;

                ioDevice.RoutingChannel = kvp.Value;
                ioDevice.NetComponents.First().IsConnected = true;

                if (ioDevice is INamed namedDevice)
                {
                    namedDevice.RegisterForLabelChanges();
                }

                affectedIODevices.Add(ioDevice);
            }

            // This covers all named drivers, not only the affected ones.
            foreach (INamed namedDevice in audioChannelDriversProvider.AllChannels.OfType<INamed>())
            {
                namedDevice.RefreshName();
                namedDevice.RefreshLabel();
            }

            // Affected drivers' NetIO values are grouped by NetID and the first of each group is
            // kept, so an IO shared by several drivers is evaluated once.
            foreach (Io io in from kvp in
                                  from cd in affectedIODevices
                                  select cd.NetIO
                              group kvp by kvp.NetID
                              into g
                              select g.First())
            {
                // An IO is set connected only when all its sub-domains are connected and
                // disconnected only when none are, while a mix leaves the flag as it was. All is
                // true on an empty sequence, so an IO with no sub-domains is set connected.
                if (io.SubDomains.All(domain => domain.IsConnected))
                {
                    io.IsConnected = true;
                }
                else if (io.SubDomains.All(domain => !domain.IsConnected))
                {
                    io.IsConnected = false;
                }
            }

            return affectedIODevices;
        }

        public static List<DanteDeviceIO> DisposeChannels(this IProvidesAudioChannelDrivers audioChannelDriversProvider)
        {
            PriroraAssert.Assert(audioChannelDriversProvider != null, nameof(audioChannelDriversProvider) + " != null");

            // ToList captures the drivers before their channels are cleared, so the returned list
            // still holds them; net-component flags, labels and IO state are left as they are.
            var affectedIODevices =
                audioChannelDriversProvider.AllChannels
                .Where(cd => cd.RoutingChannel != null).ToList();

            foreach (DanteDeviceIO ioDevice in affectedIODevices)
            {
                ioDevice.RoutingChannel = null;
            }

            return affectedIODevices;
#pragma warning restore IDE1006 // Naming Styles
        }
    }
}
