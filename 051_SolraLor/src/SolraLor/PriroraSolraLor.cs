/*
 * Keeps a hierarchy of domains for logical devices through the ReplacePane domains manager.
 * OutlineProvider registers a single "Logicals" host when it is constructed. VectorQueue finds or
 * creates one sub-host under that host for each owning host ID. ComponentCollection places a Slot
 * under that sub-host for each logical device, and VectorSite registers an Io for each of the
 * device's ordered address sets inside the slot. ContextStack maps addresses from one host onto
 * another, and AssemblyInfo puts a shared reader-writer lock around a Pane of address affinities
 * and passes on its events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class VectorSite : DialogDictionary
    {
        public VectorSite()
        {
        }

        /// <summary>
        /// Builds an Io for each ordered address set and registers all of them in one call. If any
        /// registration fails, the method throws and lists the failures. On success the map from
        /// each Io to its address set is returned.
        /// </summary>
        public Dictionary<Io, OrderedAddressSet> OpenAssembly(Slot slot, LogicalDevice logicalDevice)
        {
            var unregisteredDictionary = logicalDevice.OrderedAddressSets
                .Select((orderedAddressSet, index) =>
                    new PackageFactory<OrderedAddressSet, Io>(orderedAddressSet,
                        CreateIo(slot, index, orderedAddressSet)))
                .ToDictionary(c => c.io, c => c.orderedComponentSet);
            var unregisteredIoDomains = unregisteredDictionary.Keys.ToArray<Domain>();
            var registrationFailures = ReplacePane.Register(unregisteredIoDomains).ToArray();
            if (registrationFailures.Length != 0)
            {
                throw new InvalidOperationException(
                    $"Failed to register logical IO domains: {registrationFailures.AsString(false, true, " ")}");
            }

            return unregisteredDictionary;
        }

        /// <summary>
        /// IO indices start at 1, so the set at position 0 gets index 1 and the set at position 4
        /// gets index 5.
        /// </summary>
        private static Io CreateIo(Slot slot, int index,
            OrderedAddressSet orderedAddressSet)
        {
            return new Io(slot, (ushort) (index + 1), orderedAddressSet.IoStyle,
                orderedAddressSet.CarriedSignals.ToDescription(), orderedAddressSet.CarriedSignals,
                orderedAddressSet.SummingCount);
        }
    }

    internal sealed class OutlineProvider : DialogDictionary, IProvidesLogicalsHost
    {
        private const string LogicalsHostName = "Logicals";

        /// <summary>
        /// The host is registered here, so its address resolves for the whole life of the provider;
        /// if registration fails, the constructor throws.
        /// </summary>
        internal OutlineProvider()
        {
            RegisterLogicalsHost();
        }

        /// <summary>
        /// Resolves the outgoing address registered under the name "Logicals". VectorQueue builds
        /// every sub-host address from this value.
        /// </summary>
        public Address AddView =>
            ReplacePane.Resolve(new DomainName(LogicalsHostName), RoutingAssignerArgs.IoStyle.Outgoing);


        public Host LogicalsHost
        {
            // This getter throws unless the resolved address is a host ID and the domain at that
            // address is a Host.
            get
            {
                var logicalsHostAddress = AddView;
                if (logicalsHostAddress.IsHostID)
                {
                    var logicalsHost = ReplacePane.GetDomain(logicalsHostAddress) as Host;
                    if (logicalsHost != null)
                    {
                        return logicalsHost;
                    }
                }

                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        private void RegisterLogicalsHost()
        {
            var deviceId = new DeviceID(LogicalsHostName);
            var classification = new IODevice.Classification(LogicalsHostName, false);
            // The host is created with its status already online.
            var logicalsHost = new Host(LogicalsHostName, deviceId, classification) {NetStatus = NetworkStatus.Online};
            var registered = ReplacePane.RegisterDomain(logicalsHost);

            if (!registered)
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }

    internal static class StreamDictionary
    {
        /// <summary>
        /// Returns true when the given address equals or nests any address held in any of the
        /// device's ordered address sets. Each listed address is passed to address.EqualsOrNests.
        /// </summary>
        public static bool SplitToolbox(this LogicalDevice logicalDevice, Address address)
        {
            return logicalDevice.OrderedAddressSets.Select(c => c.AddressesByIndex.Values)
                .Any(c => c.Any(address.EqualsOrNests));
        }
    }

    internal static class ProjectStack
    {
        /// <summary>
        /// Finds the lowest sub-domain index from 1 to 65534 not yet used under the parent. If the
        /// existing indices are {1, 2, 4}, the result is 3. When every index is taken,
        /// FirstOrDefault returns 0, and callers treat 0 as "none free".
        /// </summary>
        public static ushort SplitToolbox(this DomainsManager domainsManager, Domain parentDomain)
        {
            var subDomainIndices = domainsManager.GetSubDomains(parentDomain.Address).Select(c => c.Index).ToArray();

            return Enumerable.Range(1, ushort.MaxValue - 1).Select(c => (ushort) c)
                .Except(subDomainIndices)
                .FirstOrDefault();
        }
    }

    internal sealed class ComponentCollection : DialogDictionary
    {
        private readonly VectorQueue subHostProvider;

        internal ComponentCollection(VectorQueue subHosts)
        {
            subHostProvider = subHosts;
        }


        /// <summary>
        /// Flattens the sub-domains of every logicals sub-host into one array. Cast throws
        /// InvalidCastException if any of them is not a Slot.
        /// </summary>
        public Slot[] GenerateMenu => subHostProvider.DisposeLine.SelectMany(GetSubHostDomains).Cast<Slot>().ToArray();

        public bool SavePackage(Address logicalDeviceSlotAddress)
        {
            // The IsSlot check comes first and short-circuits, so EditTemplate's assertion never
            // sees an address that is not a slot.
            return logicalDeviceSlotAddress.IsSlot && EditTemplate(logicalDeviceSlotAddress) != null;
        }

        public Slot EditTemplate(Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");

            // The slot address's sub-host part is read as a host ID, which matches how
            // VectorQueue.CopyEditor forms sub-host addresses. A missing sub-host gives null, and
            // the lookup does not create one.
            var associatedSubHostId = new HostID(logicalDeviceSlotAddress.SubHost);
            return subHostProvider.SplitCommand(associatedSubHostId) == null
                ? null
                : ReplacePane.GetDomain(logicalDeviceSlotAddress) as Slot;
        }

        public Slot IncreaseDevice(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");

            // The sub-host for the device's owning host is created on demand, so the first device
            // of a host also registers that host's sub-host.
            var associatedSubHost = subHostProvider.SplitCommand(logicalDevice.OwningHostId, true);
            if (associatedSubHost == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            // Picks the lowest free slot index under the sub-host. For example, if slots 1 and 3
            // already exist, the new slot gets index 2.
            var index = ReplacePane.SplitToolbox(associatedSubHost);
            var slot = index != 0
                ? new Slot(associatedSubHost, index, logicalDevice.Name, IODevice.Arrangement.Dynamic)
                : null;
            var registered = ReplacePane.RegisterDomain(slot);
            if (!registered)
            {
                throw new InvalidOperationException("Failed to register new slot domain");
            }

            return slot;
        }

        /// <summary>
        /// Returns false, without changing anything, when the address is not a slot or its slot or
        /// sub-host is not registered. It throws when a slot that was found then removes nothing
        /// during deregistration.
        /// </summary>
        public bool OrderActivator(Slot slot)
        {
            PriroraAssert.Assert(slot != null);

            var slotAddress = slot.Address;
            if (!SavePackage(slotAddress))
            {
                return false;
            }

            var removedSlots = ReplacePane.Deregister(new[] {slotAddress});

            if (removedSlots.Count == 0)
            {
                throw new InvalidOperationException("Valid slot domain could not be de-registered");
            }

            return true;
        }

        private IEnumerable<Domain> GetSubHostDomains(SubHost subHost)
        {
            return ReplacePane.GetSubDomains(subHost.Address);
        }
    }

    internal sealed class VectorQueue : DialogDictionary
    {
        private readonly OutlineProvider logicalsHostProvider;

        internal VectorQueue(OutlineProvider hostProvider)
        {
            logicalsHostProvider = hostProvider;
        }


        /// <summary>
        /// Lists every domain directly under the logicals host and casts each one to SubHost.
        /// </summary>
        public SubHost[] DisposeLine =>
            ReplacePane.GetSubDomains(logicalsHostProvider.AddView).Cast<SubHost>().ToArray();

        /// <summary>
        /// The host part is the logicals host, and the given host ID's value fills the sub-host
        /// part. CreateSubHost reads that part back as the index.
        /// </summary>
        public Address CopyEditor(HostID hostId)
        {
            return new Address(logicalsHostProvider.AddView.HostID, hostId.Value);
        }

        /// <summary>
        /// Returns an existing sub-host if there is one. If not, it returns null, or it creates and
        /// registers a sub-host when createIfMissing is true.
        /// </summary>
        public SubHost SplitCommand(HostID hostId, bool createIfMissing = false)
        {
            var address = CopyEditor(hostId);
            if (ReplacePane.GetDomain(address) is SubHost subHost)
            {
                return subHost;
            }

            return !createIfMissing ? null : CreateSubHost(hostId);
        }

        /// <summary>
        /// The new sub-host is named after the host ID it stands for. The method throws when the
        /// domains manager refuses to register it.
        /// </summary>
        private SubHost CreateSubHost(HostID hostId)
        {
            var subHostIndex = CopyEditor(hostId).SubHost;
            var name = hostId.ToString();
            var subHost = new SubHost(logicalsHostProvider.LogicalsHost, subHostIndex, name);
            if (!ReplacePane.RegisterDomain(subHost))
            {
                throw new InvalidOperationException();
            }

            return subHost;
        }
    }

    internal sealed class ContextStack : DisposableObject
    {
        private Dictionary<HostID, HostID> hostIdMap;
        private DomainsManager domainsManager;

        public ContextStack(Dictionary<HostID, HostID> hostIds, DomainsManager domains)
        {
            hostIdMap = hostIds;
            domainsManager = domains;
        }

        /// <summary>
        /// Keeps the other parts of the address and replaces only its host ID.
        /// </summary>
        private static Address SuperimposeHostId(Address address, HostID hostId)
        {
            return new Address(hostId).SuperimposeOn(address);
        }

        /// <summary>
        /// Returns null when the address's host has no entry in the map. When a host maps to
        /// itself, isSameHost is set and the address is looked up unchanged; otherwise the address
        /// is moved onto the mapped host before the lookup.
        /// </summary>
        public Domain LoadActivity(Address address, out bool isSameHost)
        {
            isSameHost = false;

            if (!hostIdMap.TryGetValue(address.HostID, out var associatedHostID))
            {
                return null;
            }

            if (associatedHostID == address.HostID)
            {
                isSameHost = true;
                return domainsManager.GetDomain(address);
            }

            return domainsManager.GetDomain(SuperimposeHostId(address, associatedHostID));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // The finally block makes sure the base disposal runs even if clearing the map throws.
            try
            {
                if (canDisposeManagedResources)
                {
                    hostIdMap.Clear();
                    domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }

    internal sealed class AssemblyInfo : IRegistersAffinities
    {
        private readonly System.Threading.ReaderWriterLockSlim syncLock;

        private readonly Pane pane;

        /// <summary>
        /// This overload builds a Pane with no parent. The second overload chains the new Pane to
        /// the parent's Pane. Both subscribe to the Pane's events, so changes to affinities are
        /// raised again as this object's events.
        /// </summary>
        public AssemblyInfo(IContainsDomains domains, System.Threading.ReaderWriterLockSlim readerWriterLock) : this(
            new Pane(domains), readerWriterLock)
        {
        }

        public AssemblyInfo(IContainsDomains domains, System.Threading.ReaderWriterLockSlim readerWriterLock,
            AssemblyInfo parent) : this(new Pane(domains, parent.pane), readerWriterLock)
        {
        }

        private AssemblyInfo(Pane affinityPane, System.Threading.ReaderWriterLockSlim readerWriterLock)
        {
            syncLock = readerWriterLock;
            pane = affinityPane;
            pane.messageCollection += OnPaneRegisteredAffinity;
            pane.parentLock += OnPaneDeregisteredAffinity;
        }

        /// <summary>
        /// Interface entry points take the shared write lock and then call the internal method,
        /// which takes no lock of its own.
        /// </summary>
        bool IRegistersAffinities.Register(Address source, Address target)
        {
            syncLock.EnterWriteLock();
            try
            {
                return FormatOptions(source, target);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        internal bool FormatOptions(Address source, Address target)
        {
            return pane.ReplacePane(source, target);
        }

        bool IRegistersAffinities.Deregister(Address address)
        {
            syncLock.EnterWriteLock();
            try
            {
                return ReplacePane(address);
            }
            finally
            {
                syncLock.ExitWriteLock();
            }
        }

        internal bool ReplacePane(Address address)
        {
            return pane.GenerateStub(address);
        }

        /// <summary>
        /// Takes the read lock. It first asks PublishActivator and then AddView, and returns the
        /// first domain found whose address differs from the address asked for. A result equal to
        /// the input counts as no mapping, so the method returns null.
        /// </summary>
        public Domain Lookup(Address address)
        {
            syncLock.EnterReadLock();
            try
            {
                var domain = pane.PublishActivator(address);
                if (domain != null && domain.Address != address)
                {
                    return domain;
                }

                domain = pane.AddView(address);
                return domain != null && domain.Address != address ? domain : null;
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// This read takes the shared read lock, like Lookup.
        /// </summary>
        public Dictionary<Address, Address> GetRegisteredPairs()
        {
            syncLock.EnterReadLock();
            try
            {
                return pane.GenerateMenu();
            }
            finally
            {
                syncLock.ExitReadLock();
            }
        }

        public event EventHandler<MappingEventArgs> RegisteredAffinity;

        private void OnRegisteredAffinity(MappingEventArgs args)
        {
            RegisteredAffinity?.Invoke(this, args);
        }

        public event EventHandler<MappingEventArgs> DeregisteredAffinity;

        private void OnDeregisteredAffinity(MappingEventArgs args)
        {
            DeregisteredAffinity?.Invoke(this, args);
        }

        private void OnPaneRegisteredAffinity(object sender, MappingEventArgs args)
        {
            OnRegisteredAffinity(args);
        }

        private void OnPaneDeregisteredAffinity(object sender, MappingEventArgs args)
        {
            OnDeregisteredAffinity(args);
        }
    }
}
