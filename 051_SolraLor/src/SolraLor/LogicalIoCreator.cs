/*
 * Creates one IO per ordered address set of a logical device in a slot. It registers all of them
 * with the domains manager in one batch and returns each IO mapped to the set it came from. If any
 * domain is left unregistered, the call throws instead of returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class LogicalIoCreator : DomainsManagerConsumer
    {
        /// <exception cref="InvalidOperationException">Throws if any created IO fail to register</exception>
        public Dictionary<Io, OrderedAddressSet> CreateLogicalIo(
            Slot slot, LogicalDevice logicalDevice)
        {
            var ioComponents = logicalDevice.OrderedAddressSets
                .Select((x, i) => new
                {
                    CreatedIo = CreateIo(slot, i, x),
                    OrderedAddressSet = x
                })
                .ToDictionary(x => x.CreatedIo, x => x.OrderedAddressSet);

            var leftoverDomains = DomainsManager.Register(ioComponents.Keys.ToArray()).ToArray();
            if (leftoverDomains.Length > 0)
                throw new InvalidOperationException("Failed to register logical IO domains: " +
                                                    leftoverDomains.AsString(false));

            return ioComponents;
        }

        private static Io CreateIo(Slot slot, int setIndex,
            OrderedAddressSet orderedAddressSet) =>
            new Io(slot, (ushort)(setIndex + 1), orderedAddressSet.IoStyle,
                orderedAddressSet.CarriedSignals.ToDescription(), orderedAddressSet.CarriedSignals,
                orderedAddressSet.SummingCount);
    }
}
