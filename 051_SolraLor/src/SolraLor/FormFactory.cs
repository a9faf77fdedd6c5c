using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Controls the processes that create new domains based on input carried signals and sum-ability provided by the Logicals
    /// mapping.
    /// </summary>
    sealed class FormFactory : AddinStream
    {
        public FormFactory()
        {
        }

        /// <summary>
        /// Creates IO domains corresponding to a new logicals mapping.
        /// </summary>
        /// <param name="slot">A slot domain where new IO domains should be created.</param>
        /// <param name="logicalDevice">Logicals mapping to define the new IO domains to be added.</param>
        /// <returns>A mapping from new Domain to the corresponding OrderedComponentSet defining its properties.</returns>
        public Dictionary<Io, OrderedAddressSet> CreateIoDomains(Slot slot, LogicalDevice logicalDevice)
        {
            // Select passes the zero-based position of each address set, which CreateIo turns into
            // a one-based IO index.
            var registeredDomainsToComponents = logicalDevice.OrderedAddressSets.Select(CreateMapping).
                ToDictionary(x => x.io, x => x.orderedComponentSet);
            // Register takes Domain values, so the Io keys are turned into a Domain array here.
            var newDomains = registeredDomainsToComponents.Keys.ToArray<Domain>();
            // Register returns the rejected domains; any of them makes the whole call fail with an
            // exception.
            var failedDomains = DomainsManager.Register(newDomains).ToArray();
            if (failedDomains.Length != 0)
            {
                throw new System.InvalidOperationException("Failed to register logical IO domains: " + failedDomains.AsString(false, true, " "));
            }
            return registeredDomainsToComponents;

            ReferenceConverter<OrderedAddressSet, Io> CreateMapping(OrderedAddressSet addressSet, int index)
            {
                return new ReferenceConverter<OrderedAddressSet, Io>(addressSet, CreateIo(slot, index, addressSet));
            }
        }

        /// <summary>
        /// Creates IO domains corresponding to a new logicals mapping.
        /// </summary>
        /// <param name="slot">A slot domain where new IO domains should be created.</param>
        /// <param name="index">The index of the new ComponentSet.</param>
        /// <param name="cs">The new ComponentSet to be added.</param>
        /// <returns>A new Io corresponding to the input arguments.</returns>
        static Io CreateIo(Slot slot, int index, OrderedAddressSet cs)
        {
            // The IO index is position plus one, so the first address set gets index 1 and the
            // cast to ushort wraps once the position passes 65534.
            return new Io(slot, (ushort)(index + 1), cs.IoStyle, cs.CarriedSignals.ToDescription(), cs.CarriedSignals, cs.SummingCount);
        }
    }
}
