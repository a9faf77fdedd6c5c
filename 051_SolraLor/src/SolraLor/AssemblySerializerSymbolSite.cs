using System;
using System.Collections.Generic;
using System.Linq;
using SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class AssemblySerializerSymbolSite 
        : TemplateTableSymbolSite
    {
        public AssemblySerializerSymbolSite()
            : base()
        {
        }

        /// <summary>
        ///   Builds and registers an IO domain in the slot for each ordered address set of the logical device.
        /// </summary>
        /// <param name="slot">
        ///   The slot that holds the IO domains.
        /// </param>
        /// <param name="logicalDevice">
        ///   The logical device; must be non-<c>null</c>.
        /// </param>
        /// <returns>
        ///   The ordered address sets, keyed by IO domain.
        /// </returns>
        public Dictionary<Io, OrderedAddressSet> UncheckAssembly(Slot slot, LogicalDevice logicalDevice)
        {
            // Convert each of the input and output interaction domains to IO sub-domains
            Dictionary<Io, OrderedAddressSet> ioAndAddresses =
                logicalDevice.OrderedAddressSets
                    .Select(
                        (addressSet, index) => new StubInvokerSymbolSite<OrderedAddressSet, Io>(
                            addressSet,
                            CreateIo(slot, index, addressSet)))
                    .ToDictionary(
                        setAndIo => setAndIo.io,
                        setAndIo => setAndIo.orderedComponentSet);

            Domain[] ioDomains = ioAndAddresses.Keys.ToArray<Domain>();
            Domain[] unregisteredDomains = ChangeCommand.Register(ioDomains).ToArray();
            // Refused IO domains abort the call and are listed in the exception.
            if (unregisteredDomains.Length != 0)
            {
                throw new InvalidOperationException(
                    "Failed to register logical IO domains: " +
                    unregisteredDomains.AsString());
            }

            return ioAndAddresses;
        }

        private static Io CreateIo(
            Slot slot,
            int index,
            OrderedAddressSet addressSet)
        {
            return new Io(
                slot,
                (ushort) (index + 1),
                addressSet.IoStyle,
                addressSet.CarriedSignals.ToDescription(),
                addressSet.CarriedSignals,
                addressSet.SummingCount);
        }
    }
}
