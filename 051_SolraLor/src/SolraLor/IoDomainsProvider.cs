/*
 * Creates one Io domain for each ordered address set of a logical device under a given slot, and
 * registers them all with the shared DomainsManager in one call. The returned dictionary maps each
 * new Io back to the address set it was built from. Any registration failure throws, with the
 * failures listed in the message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Provides a class that abstracts the creation of the collection of objects
    /// that constitute the logical IO signals of a Slot from a logical device.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class IoDomainsProvider : DomainsProviderBase
    {
        public Dictionary<Io, OrderedAddressSet> CreateIos(Slot slot,
                                                           LogicalDevice logicalDevice)
        {
            // The Select overload passes each set's zero-based position, which CreateIo turns into
            // the Io's one-based index.
            var newDomains = logicalDevice.OrderedAddressSets.Select(
                    (iv, index) =>
                        new ToolboxDictionaryMemoryResolver<OrderedAddressSet, Io>(iv, CreateIo(slot, index, iv)))
                                        .ToDictionary(kvp => kvp.io, kvp => kvp.orderedComponentSet);
            var domains = newDomains.Keys.ToArray();
            // Register returns the failures; an empty result means every Io was registered.
            var failures = DomainsManager.Register(domains).ToArray();
            if (failures.Length != 0)
            {
                throw new InvalidOperationException("Failed to register logical IO domains: " +
                                                    failures.AsString(false));
            }
            return newDomains;
        }

        private static Io CreateIo(Slot slot, int index, OrderedAddressSet addressSet)
        {
            return new Io
                   (
                       slot,
                       (ushort) (index + 1),
                       addressSet.IoStyle,
                       addressSet.CarriedSignals.ToDescription(),
                       addressSet.CarriedSignals,
                       addressSet.SummingCount
                   );
        }
    }
}
