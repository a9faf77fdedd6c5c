/*
 * Turns each ordered address set of a logical device into an Io on a given slot, registers all
 * those Io domains in one batch, and returns them mapped back to their address sets. IoFactory
 * carries the slot into the indexed Select, so each set is paired with its position.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    internal sealed class ComponentSiteDirectoryManager : GroupEventArgsDirectoryManager
    {
        public ComponentSiteDirectoryManager()
        {

        }

        public Dictionary<Io, OrderedAddressSet> ShowSymbol(Slot slot, LogicalDevice logicalDevice)
        {
            var ioFactory = new IoFactory()
            {
                slot = slot
            };

            // The indexed Select overload passes the zero-based position to CreateMapping, and
            // ToDictionary throws if two sets produce equal Io keys.
            var store = logicalDevice.OrderedAddressSets
                .Select(ioFactory.CreateMapping)
                .ToDictionary(mapping => mapping.io, mapping => mapping.orderedComponentSet);

            var ios = store.Keys
                .ToArray();

            var failed = DetachPackage.Register(ios)
                .ToArray();
            // If any registration fails, the call throws an exception naming the failures and
            // returns no map.
            if (failed.Length > 0)
            {
                throw new InvalidOperationException("Failed to register logical IO domains: " +
                    failed.AsString(false, true, " "));
            }

            return store;
        }

        private static Io CreateIo(Slot slot, int index, OrderedAddressSet addressSet)
        {
            // Io numbering is one-based: the set at position 2 becomes Io 3.
            return new Io(slot, (ushort)(index + 1), addressSet.IoStyle, addressSet.CarriedSignals.ToDescription(), addressSet.CarriedSignals, addressSet.SummingCount);
        }

        private sealed class IoFactory
        {
            public Slot slot;

            public MemoryConverterDirectoryManager<OrderedAddressSet, Io> CreateMapping(OrderedAddressSet addressSet, int index)
            {
                return new MemoryConverterDirectoryManager<OrderedAddressSet, Io>(addressSet,
                    CreateIo(slot, index, addressSet));
            }
        }
    }
}
