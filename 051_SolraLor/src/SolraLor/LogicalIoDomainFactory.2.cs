/*
 * Builds one Io domain under a slot for each ordered address set of a logical device. It registers
 * all of them with the domains manager and returns each new Io paired with the address set it came
 * from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// This class provides a dynamic way to create and register new logicals io domains on-the-fly.
    /// </summary>
    internal sealed class LogicalIoDomainFactory : DomainsManagerAccessor
    {
        public Dictionary<Io, OrderedAddressSet> CreateIoDomains(Slot slot, LogicalDevice logicalDevice)
        {
            var ioDomainOrderedComponentSetPair =
                logicalDevice.OrderedAddressSets
                    .Select((orderedAddressSet, index) => new StreamCollectionDatabaseEditor<OrderedAddressSet, Io>(orderedAddressSet, CreateIoDomain(slot, index, orderedAddressSet)))
                    .ToDictionary(z => z.io, z => z.orderedComponentSet);
            // All Io domains go to the manager in one call. If any come back as failures, they are
            // listed in the exception and no dictionary is returned.
            var registrationFailures = DomainsManager.Register(ioDomainOrderedComponentSetPair.Keys.ToArray<Domain>()).ToArray();
            if (registrationFailures.Length != 0) throw new InvalidOperationException("Failed to register logical IO domains: " + registrationFailures.AsString(stringDelimiter: " "));
            return ioDomainOrderedComponentSetPair;
        }

        private static Io CreateIoDomain(Slot slot, int index, OrderedAddressSet orderedAddressSet)
        {
            // Io indices start at 1, so the set at position 0 gets index 1 and the set at position
            // 2 gets index 3.
            return new Io(slot, index: (UInt16) (index + 1), ioStyle: orderedAddressSet.IoStyle, name: orderedAddressSet.CarriedSignals.ToDescription(), carriedSignals: orderedAddressSet.CarriedSignals, summingCount: orderedAddressSet.SummingCount);
        }
    }
}
