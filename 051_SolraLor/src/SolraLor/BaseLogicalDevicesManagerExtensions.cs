/*
 * Builds the domain tree for logical devices inside one shared DomainsManager: a single logicals
 * Host, sub-hosts under it keyed by owning host ID, slots under each sub-host, I/O domains within
 * a slot and component domains within an I/O. Every helper reaches the store through
 * DomainsManagerAccessor, so all of them act on the same registry. LogicalsHostProvider registers
 * the host when it is constructed. SubHostDomainsHelper needs that provider and SlotDomainsHelper
 * needs a sub-host helper, which fixes the order in which they are built. Registration failures
 * surface as InvalidOperationException; RemoveSlot is the one place that returns false, for an
 * unknown slot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Creates and registers the component domains of an I/O domain.
    /// </summary>
    /// <seealso cref="SolraLor.DomainsManagerAccessor"/>
    internal sealed class ComponentDomainsHelper : DomainsManagerAccessor
    {
        #region Setup/Takedown

        public ComponentDomainsHelper() { }
        #endregion

        #region Manager Interface
        /// <summary>
        /// Turns index-to-address pairs into components: each address is looked up as a domain, a
        /// Component is built for it, all components are registered together, and only then is each
        /// paired with its domain. The result is keyed by domain, so ToDictionary throws if two
        /// indexes resolve to the same domain or if a lookup yields null.
        /// </summary>
        public Dictionary<Domain, Component> RegisterComponents(Io io, Dictionary<ushort, Address> addressesByIndex)
        {
            // The builder carries the helper and the I/O into the method-group delegates used by
            // the projection below.
            var componentBuilder = new ComponentBuilder
            {
                owner = this,
                io = io
            };

            var componentsByDomain =
                addressesByIndex.Select(componentBuilder.ResolveDomain)
                    .ToDictionary(indexAndDomain => indexAndDomain.Item2, componentBuilder.CreateComponent);

            // Registration runs first, so a registration failure throws before any component is
            // associated with its domain.
            RegisterDomains(componentsByDomain.Values);

            AssociateResources(componentsByDomain);

            return componentsByDomain;
        }

        private static Component NewComponent(Io io, Tuple<ushort, Domain> indexAndDomain)
        {
            ushort index = indexAndDomain.Item1;
            Domain portDomain = indexAndDomain.Item2;
            // The label is one-based, so index 0 gives "1". The ushort is widened to int before
            // the addition, so 65535 gives "65536" rather than wrapping.
            string text = (index + 1).ToString(CultureInfo.InvariantCulture);
            #region Sanity Checks
            #endregion
            // The domain must implement both ICarriesSignals and ISumsSignals, or the casts throw
            // InvalidCastException.
            return
                new Component(
                    io, index, text, ((ICarriesSignals) portDomain).CarriedSignals, ((ISumsSignals) portDomain).SummingCount);
        }

        private void RegisterDomains(IEnumerable<Component> components)
        {
            var failures =
                DomainStore.Register(components.ToArray()).ToArray();

            // Any failure aborts the call, and every failure is listed in quotes in the exception
            // message.
            if(failures.Length > 0)
                throw new InvalidOperationException("Failed to register component domains: " + failures.AsString(false, true /* wantsQuotes*/));
        }

        private void AssociateResources(Dictionary<Domain, Component> componentsByDomain)
        {
            foreach(var kvp in componentsByDomain)
            {
                Component component = kvp.Value;
                Domain domain = kvp.Key;
                // Each component is handed the very domain it was built from.
                component.DisposeRegistryAndPublishLine(domain);
            }
        }
        #endregion

        /// <summary>
        /// Holds the state that the LINQ projections in RegisterComponents need, so that
        /// ResolveDomain and CreateComponent can be passed as method groups.
        /// </summary>
        private sealed class ComponentBuilder
        {
            public ComponentDomainsHelper owner;
            public Io io;

            /// <summary>
            /// Keeps the index beside the resolved domain so that NewComponent can number the
            /// component.
            /// </summary>
            internal Tuple<ushort, Domain> ResolveDomain(KeyValuePair<ushort, Address> indexAndAddress)
            {
                ushort index = indexAndAddress.Key;
                Address address = indexAndAddress.Value;
                var domain = owner.DomainStore.GetDomain(address);
                return Tuple.Create(index, domain);
            }

            internal Component CreateComponent(Tuple<ushort, Domain> indexAndDomain)
            {
                return NewComponent(io, indexAndDomain);
            }
        }
    }

    /// <summary>
    /// An abstract base class for defining methods accessing a <see cref="DomainsManager"/> instance.
    /// </summary>
    /// <seealso cref="SolraLor.ComponentDomainsHelper"/>
    /// <seealso cref="SolraLor.IoDomainsHelper"/>
    /// <seealso cref="SolraLor.LogicalsHostProvider"/>
    /// <seealso cref="SolraLor.SubHostDomainsHelper"/>
    internal abstract class DomainsManagerAccessor
    {
        protected DomainsManagerAccessor()
        {}
        /// <summary>
        /// Read from CoreComponentsImporter on every access, so every accessor subclass shares
        /// whatever DomainsManager that importer exposes at that moment.
        /// </summary>
        protected DomainsManager DomainStore => CoreComponentsImporter.DomainsManager;
    }

    /// <summary>
    /// Creates and registers the I/O domains of a logical device within its slot.
    /// </summary>
    /// <seealso cref="SolraLor.DomainsManagerAccessor"/>
    internal sealed class IoDomainsHelper : DomainsManagerAccessor
    {
        #region Setup/Takedown
        public IoDomainsHelper() { }
        #endregion

        #region Manager Interface

        /// <summary>
        /// Creates one Io per ordered address set of the device, registers them all in one batch,
        /// and returns each Io mapped to the set it came from. Throws if any Io fails to register.
        /// </summary>
        public Dictionary<Io, OrderedAddressSet> RegisterIos(Slot slot, LogicalDevice logicalDevice)
        {
            var ioBuilder = new IoBuilder {slot = slot};

            // Select passes each set's zero-based position, so the first set becomes Io 1 and the
            // second Io 2.
            var orderedSetsByIo = logicalDevice.OrderedAddressSets
                .Select(ioBuilder.Create).ToDictionary(kvp => kvp.io, kvp => kvp.orderedComponentSet);

            var ioDomains = orderedSetsByIo.Keys.ToArray();

            var failures = DomainStore.Register(ioDomains).ToArray();

            if (failures.Length > 0)
                throw new InvalidOperationException("Failed to register logical IO domains: " +
                                                    failures.AsString(false, true /* wantsQuotes*/ ));

            return orderedSetsByIo;
        }

        private static Io NewIo(Slot slot, int index, OrderedAddressSet orderedAddressSet)
        {
            // The description is derived from the carried signals; the style, signals and summing
            // count come straight from the set.
            return new Io(slot, (ushort) (index + 1),
                orderedAddressSet.IoStyle, orderedAddressSet.CarriedSignals.ToDescription(),
                orderedAddressSet.CarriedSignals, orderedAddressSet.SummingCount);
        }

        private sealed class IoBuilder
        {
            public Slot slot;

            /// <summary>
            /// The signature matches the indexed Select overload. The result pairs the set with its
            /// new Io as orderedComponentSet and io.
            /// </summary>
            internal ActivityResolverMethodTree<OrderedAddressSet, Io> Create(OrderedAddressSet orderedAddressSet, int index)
            {
                return new ActivityResolverMethodTree<OrderedAddressSet, Io>(orderedAddressSet, NewIo(slot, index, orderedAddressSet));
            }
        }
        #endregion
    }

    /// <summary>
    /// Registers and provides access to the logicals <see cref="Host"/>.
    /// </summary>
    internal sealed class LogicalsHostProvider : DomainsManagerAccessor, IProvidesLogicalsHost
    {
        private const string LogicalsName = "Logicals";

        #region Setup/Takedown
        /// <summary>
        /// Registration happens in the constructor, so a failed registration throws here and no
        /// instance is returned.
        /// </summary>
        internal LogicalsHostProvider()
        {
            RegisterLogicalsHost();
        }

        #endregion

        #region IProvidesLogicalsHost

        /// <summary>
        /// Resolved by name on every read, using the default IoStyle.
        /// </summary>
        public Address LogicalsAddress => DomainStore.Resolve(new DomainName(LogicalsName), default(IoStyle));

        public Host LogicalsHost
        {
            get
            {
                Address hostAddress = LogicalsAddress;
                // Returns only when the resolved address is a host ID and the domain found there
                // is a Host; any other outcome throws.
                if (hostAddress.IsHostID)
                    if (DomainStore.GetDomain(hostAddress) is Host retVal)
                        return retVal;
                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }
        #endregion

        #region PrivateData

        private void RegisterLogicalsHost()
        {
            var deviceId = new DeviceID(LogicalsName);
            var classification = new PRIRORA.NetworkTypes.IODevice.Classification(LogicalsName);
            // The host is marked online from creation. Its name, device ID and classification all
            // use the same fixed name, which is also the name LogicalsAddress resolves.
            var logicalsHostDomain = new Host(LogicalsName, deviceId, classification){NetStatus = NetworkStatus.Online};

            if (!DomainStore.RegisterDomain(logicalsHostDomain))
                throw new InvalidOperationException("Logicals host domain could not be registered");
        }
        #endregion
    }

    /// <summary>
    /// Extension methods for a <see cref="LogicalDevice"/>.
    /// </summary>
    internal static class LogicalDeviceExtensions
    {
        /// <summary>
        /// True when the given address's EqualsOrNests holds for any address in any of the device's
        /// ordered address sets. The search stops at the first hit, and a device with no sets
        /// returns false.
        /// </summary>
        public static bool ReferencesAddress(this LogicalDevice logicalDevice, Address address)
        {
            var matcher = new AddressMatcher
            {
                address = address
            };
            return logicalDevice.OrderedAddressSets.Select(orderedAddressSet => orderedAddressSet.AddressesByIndex.Values).Any(matcher.AnyMatches);
        }

        private sealed class AddressMatcher
        {
            public Address address;

            internal bool AnyMatches(Dictionary<ushort, Address>.ValueCollection addresses)
            {
                return addresses.Any(address.EqualsOrNests);
            }
        }
    }

    internal static class DomainsManagerExtensions
    {
        /// <summary>
        /// Returns the lowest sub-domain index of parentDomain that is not yet in use, searching 1
        /// to 65534; 0 means none is free. For used indexes {1, 2, 4} the result is 3, and for {1,
        /// 2, 3} it is 4.
        /// </summary>
        public static ushort GetFreeIndex(this DomainsManager domainsManager, Domain parentDomain)
        {
            #region Sanity Checks
            #endregion
            ushort[] usedIndexes =
               domainsManager.GetSubDomains(parentDomain.Address).Select(subDomain => subDomain.Index).ToArray();
            return
                Enumerable.Range(1, 0xFFFE).Select(index => (ushort) index).Except(usedIndexes).FirstOrDefault();
        }
    }

    /// <summary>
    /// Finds, creates and removes the slot domains that represent <see cref="LogicalDevice"/>
    /// instances.
    /// </summary>
    /// <seealso cref="SolraLor.DomainsManagerAccessor"/>
    internal sealed class SlotDomainsHelper : DomainsManagerAccessor
    {
        private readonly SubHostDomainsHelper subHostsHelper;

        internal SlotDomainsHelper(SubHostDomainsHelper subHostsHelper)
        {
            this.subHostsHelper = subHostsHelper;
        }

        /// <summary>
        /// Flattens the sub-domains of every sub-host and casts each to Slot, so a sub-domain of
        /// any other type makes the cast throw.
        /// </summary>
        public Slot[] Slots => subHostsHelper.SubHosts.SelectMany(GetSlotDomains).Cast<Slot>().ToArray();

        public bool IsRegisteredSlot(Address logicalDeviceSlotAddress)
        {
            // IsSlot is checked first, so GetSlot's assertion is never reached for a non-slot
            // address.
            return logicalDeviceSlotAddress.IsSlot && GetSlot(logicalDeviceSlotAddress) != null;
        }

        public Slot GetSlot(Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");
            var hostId = new HostID(logicalDeviceSlotAddress.SubHost);
            // Yields null when the owning sub-host is absent, or when the domain at the address is
            // not a Slot.
            return subHostsHelper.GetSubHost(hostId) == null ? null : DomainStore.GetDomain(logicalDeviceSlotAddress) as Slot;
        }

        public Slot CreateSlot(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");
            // The sub-host for the device's owning host is created on demand, so the first device
            // of a host also registers that host's sub-host.
            var subHostDomain = subHostsHelper.GetSubHost(logicalDevice.OwningHostId, true);

            if (subHostDomain == null)
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");

            // Picks the lowest free index under the sub-host. Zero means all 65534 candidate
            // indexes are taken, and in that case no Slot is constructed.
            ushort slotIndex = DomainStore.GetFreeIndex(subHostDomain);
            var slotDomain = slotIndex != 0
                ? new Slot(subHostDomain, slotIndex, logicalDevice.Name, 
                    PRIRORA.NetworkTypes.IODevice.Arrangement.Logical)
                : null;

            if (!DomainStore.RegisterDomain(slotDomain))
                throw new InvalidOperationException("Failed to register new slot domain");
            return slotDomain;
        }

        /// <summary>
        /// Returns false for an address that is not a registered slot and true after
        /// deregistration. It throws if the store removes nothing for a slot it has just confirmed.
        /// </summary>
        public bool RemoveSlot(Slot slot)
        {
            #region Sanity Checks
            PriroraAssert.Assert(slot != null);
            #endregion

            var slotAddress = slot.Address;
            if (!IsRegisteredSlot(slotAddress))
                return false;
            if (DomainStore.Deregister(slotAddress).Count == 0)
                throw new InvalidOperationException("Valid slot domain could not be de-registered");
            return true;
        }

        private IEnumerable<Domain> GetSlotDomains(SubHost subHost)
        {
            return DomainStore.GetSubDomains(subHost.Address);
        }
    }

    /// <summary>
    /// Finds and creates the sub-host domains of the logicals host.
    /// </summary>
    /// <seealso cref="SolraLor.DomainsManagerAccessor"/>
    internal sealed class SubHostDomainsHelper : DomainsManagerAccessor
    {
        private readonly LogicalsHostProvider hostProvider;

        internal SubHostDomainsHelper(LogicalsHostProvider hostProvider)
        {
            this.hostProvider = hostProvider;
        }

        public SubHost[] SubHosts
        {
            // Every sub-domain of the logicals host is cast to SubHost.
            get => DomainStore.GetSubDomains(hostProvider.LogicalsAddress).Cast<SubHost>().ToArray();
        }

        public Address GetSubHostAddress(HostID hostId)
        {
            // The sub-host part of the address is the raw HostID value, placed under the logicals
            // host's own host ID, so the same HostID always maps to the same sub-host address.
            return new Address(hostProvider.LogicalsAddress.HostID, hostId.Value);
        }

        /// <summary>
        /// Looks the sub-host up first and creates it only when createIfMissing is set; otherwise a
        /// missing sub-host returns null.
        /// </summary>
        public SubHost GetSubHost(HostID hostId, bool createIfMissing = false)
        {
            var subHostAddress = GetSubHostAddress(hostId);
            if (DomainStore.GetDomain(subHostAddress) is SubHost retVal)
                return retVal;
            if (!createIfMissing)
                return null;
            return CreateSubHost(hostId);
        }
        private SubHost CreateSubHost(HostID hostId)
        {
            // The index is read back from the address built for the HostID, which keeps it
            // consistent with GetSubHostAddress. The label is the HostID's string form.
            ushort subHostIndex = GetSubHostAddress(hostId).SubHost;
            string labelSource = hostId.ToString();
            var subHostsDomain = new SubHost(hostProvider.LogicalsHost, subHostIndex, labelSource);
            // A failed registration throws with no message.
            if (!DomainStore.RegisterDomain(subHostsDomain))
                throw new InvalidOperationException();
            return subHostsDomain;
        }
    }
}
