/*
 * Creates and registers one Io domain under a slot for each ordered address set of a logical
 * device, and returns a map from each Io to the set it came from. The pairing type carries each
 * set next to its new Io, so ToDictionary can key by the Io and keep the set as the value.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Utils;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;

    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class StoreLoaderServerLayout : ToolboxTableServerLayout
    {
        public StoreLoaderServerLayout()
        {
        }

        public Dictionary<Io, OrderedAddressSet> SortReference(Slot slot, LogicalDevice device)
        {
            Dictionary<Io, OrderedAddressSet> ios;
            Domain[] domains;
            Domain[] failed;

            // Io indices follow the order of the sets and are one-based, so the third set becomes
            // Io 3.
            ios = device.OrderedAddressSets.Select((set, index) => new BitmapProviderServerLayout<OrderedAddressSet, Io>(set, CreateIo(slot, index, set))).ToDictionary(GetIo, GetAddressSet);
            domains = ios.Keys.ToArray();
            failed = this.DomainsManager.Register(domains).ToArray();

            // Any failed registration throws before the map is returned, with the failed domains
            // formatted into the message.
            if (failed.Length > 0)
            {
                throw new InvalidOperationException("Failed to register logical IO domains: " + ToolboxOptionsServerLayout.SearchPartition<Domain>(failed, false, true));
            }

            return ios;
        }

        static Io CreateIo(Slot slot, int index, OrderedAddressSet set)
        {
            // The Io's name is the string form of the set's carried signals.
            Io io = new Io(slot, (ushort)(index + 1), set.IoStyle, set.CarriedSignals.ToString(), set.CarriedSignals, set.SummingCount);
            return io;
        }

        static Io GetIo(BitmapProviderServerLayout<OrderedAddressSet, Io> pair)
        {
            Io io = pair.io;
            return io;
        }

        static OrderedAddressSet GetAddressSet(BitmapProviderServerLayout<OrderedAddressSet, Io> pair)
        {
            OrderedAddressSet set = pair.orderedComponentSet;
            return set;
        }
    }
}
