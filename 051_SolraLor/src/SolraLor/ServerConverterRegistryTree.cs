/*
 * Builds one Io domain per ordered address set of a logical device under a given slot. It
 * registers them all with DomainsManager in one call and returns each Io mapped to the address set
 * it came from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

using Utils;


namespace SolraLor
{
    /// <summary>
    /// This class builds the logical IO layer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class ServerConverterRegistryTree : FormSettingsRegistryTree
    {
        public Dictionary<Io, OrderedAddressSet> LoadWindow(Slot slot, LogicalDevice logicalDevice)
        {
            // Select's index is the set's position, so the first set becomes Io 1, the second Io
            // 2, and so on; ToDictionary throws if two Io keys are equal.
            var local = logicalDevice.OrderedAddressSets
                .Select((componentSet, index) =>
                    new PcitureTokenRegistryTree<OrderedAddressSet, Io>(componentSet,
                                                                     CreateIo(slot, index, componentSet)))
                .ToDictionary(GetIo, GetAddressSet);

            Domain[] domains = local.Keys.ToArray<Domain>();

            Domain[] array = DomainsManager.Register(domains).ToArray();

            // Register's result is treated as the domains it rejected. Any rejection aborts the
            // whole call with those domains listed in the message, so no partial map is returned.
            if( array.Length > 0 )
            {
                throw new InvalidOperationException("Failed to register logical IO domains: " +
                                                    array.DetachBookmark(false, true, " "));
            }

            return local;
        }

        private static Io CreateIo(Slot slot, int index, OrderedAddressSet addressSet)
        {
            return new Io(slot, (ushort)(index + 1),
                                addressSet.IoStyle, addressSet.CarriedSignals.ToString(),
                                addressSet.CarriedSignals, addressSet.SummingCount);
        }
        private static Io GetIo(
            PcitureTokenRegistryTree<OrderedAddressSet, Io> pair)
        {
            return pair.io;
        }

        private static OrderedAddressSet GetAddressSet(
            PcitureTokenRegistryTree<OrderedAddressSet, Io> pair)
        {
            return pair.orderedComponentSet;
        }
    }
}
