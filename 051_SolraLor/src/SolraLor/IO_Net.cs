/*
 * Builds and registers a tree of domains in the shared DomainsManager for logical devices: one
 * host named Logicals, sub-hosts under it keyed by host ID, slots under each sub-host, one Io per
 * ordered address set of a logical device, and one Component per indexed address of an Io. The
 * queue classes derived from ControlSiteActivityQueue reach the manager through DeleteStub. The
 * sub-host queue finds the Logicals host by name, which the host queue registers in its
 * constructor, and the slot queue goes through the sub-host queue. Registration failures become
 * InvalidOperationException. MemoryStackActivityQueue separately resolves addresses through a host
 * ID remapping table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using PRIRORA.UtilsLib;
using PRIRORA.Migration.Architecture;
using PRIRORA.Options;

namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.NetworkTypes;

    using PRIRORA.SolraLor.Parameters;

    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;

    using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
    using Arrangement = PRIRORA.NetworkTypes.IODevice.Arrangement;

    /// <summary>
    /// Reports no controllers or monitors for any slave index; derived classes supply only
    /// UpdateParameterFamily.
    /// </summary>
    internal abstract class StreamLoaderActivityQueue : IProvidesParameterControl
    {
        public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
        {
            return Enumerable.Empty<IMapsToParameter>();
        }

        public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
        {
            get
            {
                // A new empty dictionary is built on every read, so anything a caller adds to it
                // is not kept.
                return new Dictionary<int, IEnumerable<IMapsToParameter>>();
            }
        }

        public abstract void UpdateParameterFamily(int index, Families family);
    }
    internal abstract class ControlSiteActivityQueue
    {
        /// <summary>
        /// Read from CoreComponentsImporter on each access rather than cached, so derived queues
        /// use whichever manager is current at call time.
        /// </summary>
        protected DomainsManager DeleteStub => CoreComponentsImporter.DomainsManager;
    }
    internal sealed class ToolbarTokenActivityQueue : ControlSiteActivityQueue
    {
        /// <summary>
        /// Keys each new Component by the domain its address resolves to, registers all components,
        /// then updates them against their domains. Registration comes before the update, and
        /// nothing is updated if any registration fails. If two addresses resolve to the same
        /// domain, ToDictionary throws.
        /// </summary>
        public Dictionary<Domain, Component> FreeCondition(Io io, Dictionary<ushort, Address> addressesByIndex)
        {
            var components = addressesByIndex.Select(pair => Tuple.Create(pair.Key, DeleteStub.GetDomain(pair.Value))).ToDictionary(entry => entry.Item2, entry => CreateComponent(io, entry));
            RegisterComponents(components.Values);
            UpdateComponents(components);

            return components;
        }

        private static Component CreateComponent(Io io, Tuple<ushort, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var domain = indexedDomain.Item2;

            // Names are one-based: index 0 gives "1" and index 4 gives "5".
            var name = (index + 1).ToString(CultureInfo.InvariantCulture);
            // Both casts throw InvalidCastException if the domain does not implement
            // ICarriesSignals and ISumsSignals.
            var signals = ((ICarriesSignals)domain).CarriedSignals;
            var summingCount = ((ISumsSignals)domain).SummingCount;

            return new Component(io, index, name, signals, summingCount);
        }

        private void RegisterComponents(IEnumerable<Component> components)
        {
            // Register yields the entries it could not register, and ToArray evaluates that result
            // once for both the check and the message.
            var failed = DeleteStub.Register(components.ToArray()).ToArray();

            if (failed.Length > 0)
            {
                throw new InvalidOperationException("Failed to register component domains: " + failed.AsString());
            }
        }
        private void UpdateComponents(Dictionary<Domain, Component> components)
        {
            foreach (var entry in components)
            {
                var component = entry.Value;
                var domain = entry.Key;
                component.UpdateToolboxAndFindStore(domain, false);
            }
        }
    }
    internal static class MemoryConverterActivityQueue
    {
        /// <summary>
        /// Picks the lowest index from 1 to 65534 not used by a sub-domain of the given domain. If
        /// indices 1, 2 and 4 are taken, 3 is returned. When every index is taken, FirstOrDefault
        /// returns 0, which callers treat as "no free index".
        /// </summary>
        public static ushort PublishDeployment(this DomainsManager domainsManager, Domain domain)
        {
            var usedIndices = domainsManager.GetSubDomains(domain.Address, IoStyle.Multiband).Select(subDomain => subDomain.Index).ToArray();
            var freeIndices = Enumerable.Range(1, ushort.MaxValue - 1).Select(index => (ushort)index).Except(usedIndices);

            return freeIndices.FirstOrDefault();
        }
    }
    internal sealed class BookmarkDictionaryActivityQueue : ControlSiteActivityQueue, IProvidesLogicalsHost
    {
        private const string LogicalsName = "Logicals";

        internal BookmarkDictionaryActivityQueue()
        {
            RegisterLogicalsHost();
        }

        /// <summary>
        /// Resolved by name on each access, so it follows whatever domain is registered as
        /// Logicals.
        /// </summary>
        public Address ClosePartition => DeleteStub.Resolve(new DomainName(LogicalsName));

        /// <summary>
        /// Returns the host only if the resolved address is a host ID and the domain there is a
        /// Host; any other case throws.
        /// </summary>
        public Host LogicalsHost {
            get {
                var address = ClosePartition;

                if (address.IsHostID)
                {
                    if (DeleteStub.GetDomain(address) is Host host)
                    {
                        return host;
                    }
                }
                throw new InvalidOperationException($"Logicals Host is not properly registered");
            } 
        }

        private void RegisterLogicalsHost()
        {
            var id = new DeviceID(LogicalsName);

            var classification = new IODevice.Classification(LogicalsName);

            var host = new Host(LogicalsName, id, classification) { NetStatus = NetworkStatus.Online };

            if (!DeleteStub.RegisterDomain(host))
            {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
    internal sealed class ToolbarDesignerActivityQueue : ControlSiteActivityQueue
    {
        /// <summary>
        /// Creates one Io per ordered address set, numbered from 1 in set order, and returns each
        /// Io mapped to its set. All Ios are registered together, and the method throws if any
        /// fail.
        /// </summary>
        public Dictionary<Io, OrderedAddressSet> ClearView(Slot slot, LogicalDevice logicalDevice)
        {
            var ioSets = logicalDevice.OrderedAddressSets.Select((set, index) => new ClientEditorActivityQueue<OrderedAddressSet, Io>(set, CreateIo(slot, index, set))).ToDictionary(pair => pair.io, pair => pair.orderedComponentSet);

            var ios = ioSets.Keys.ToArray();

            var failed = DeleteStub.Register(ios).ToArray();
            if (failed.Length > 0)
            {
                throw new InvalidOperationException($"Failed to register logical IO domains: " + failed.AsString());
            }
            return ioSets;
        }

        private static Io CreateIo(Slot slot, int index, OrderedAddressSet set)
        {
            // The third set (index 2) becomes Io number 3; its description text comes from its
            // carried signals.
            return new Io(slot, (ushort)(index + 1), set.IoStyle, set.CarriedSignals.ToDescription(), set.CarriedSignals, set.SummingCount);
        }
    }
    internal static class DirectoryListActivityQueue
    {
        /// <summary>
        /// True when any address in any of the device's sets satisfies address.EqualsOrNests; a
        /// device with no addresses gives false.
        /// </summary>
        public static bool PublishDeployment(this LogicalDevice logicalDevice, Address address)
        {
            return logicalDevice.OrderedAddressSets.Select(set => set.AddressesByIndex.Values).Any(addresses => addresses.Any(address.EqualsOrNests));
        }
    }
    internal sealed class MenuItemManagerActivityQueue : ControlSiteActivityQueue
    {
        private readonly XmlFileTableActivityQueue subHostsQueue;

        internal MenuItemManagerActivityQueue(XmlFileTableActivityQueue subHosts)
        {
            subHostsQueue = subHosts;
        }

        /// <summary>
        /// Collects the sub-domains of every sub-host under the Logicals host; Cast throws if one
        /// of them is not a Slot.
        /// </summary>
        public Slot[] CloneView => subHostsQueue.OpenFile.SelectMany(GetSlotDomains).Cast<Slot>().ToArray();

        public bool AllocateImage(Address slotAddress)
        {
            // The IsSlot check short-circuits first, so SelectQueue's assertion is only reached
            // with slot addresses.
            return slotAddress.IsSlot && SelectQueue(slotAddress) != null;
        }

        /// <summary>
        /// Returns null when the slot's sub-host is not registered or the domain at the address is
        /// not a Slot.
        /// </summary>
        public Slot SelectQueue(Address logicalDeviceSlotAddress)
        {
            PriroraAssert.Assert(logicalDeviceSlotAddress.IsSlot, "logicalDeviceSlotAddress.IsSlot");

            // The sub-host part of a slot address holds the owning host ID value, the same layout
            // InsertComponent produces.
            var hostId = new HostID(logicalDeviceSlotAddress.SubHost);

            if (subHostsQueue.JoinBitmap(hostId) == null)
            {
                return null;
            }

            return DeleteStub.GetDomain(logicalDeviceSlotAddress) as Slot;
        }

        /// <summary>
        /// Finds or creates the sub-host for the device's owning host, then registers a new
        /// LogicalSource slot at the lowest free index.
        /// </summary>
        public Slot DeleteNetwork(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null, "logicalDevice != null");

            var subHost = subHostsQueue.JoinBitmap(logicalDevice.OwningHostId, true);
            if (subHost == null)
            {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }

            // This resolves to the DomainsManager extension in MemoryConverterActivityQueue, not
            // the LogicalDevice one, because of the receiver type.
            var slotIndex = DeleteStub.PublishDeployment(subHost);
            // An index of 0 means the sub-host has no free index, and slot stays null.
            var slot = slotIndex != 0 ? new Slot(subHost, slotIndex, logicalDevice.Name, Arrangement.LogicalSource) : null;
            if (!DeleteStub.RegisterDomain(slot))
            {
                throw new InvalidOperationException("Failed to register new slot domain");
            }
            return slot;
        }

        /// <summary>
        /// Returns false for an address that is not a live slot; throws if a slot that passed that
        /// check removes nothing when deregistered.
        /// </summary>
        public bool AddAspect(Slot slot)
        {
            PriroraAssert.Assert(slot != null);

            var slotAddress = slot.Address;

            if (!AllocateImage(slotAddress))
            {
                return false;
            }

            if (DeleteStub.Deregister(slotAddress).Count == 0)
            {
                throw new InvalidOperationException("Valid slot domain could not be de-registered");
            }
            return true;
        }

        private IEnumerable<Domain> GetSlotDomains(SubHost subHost)
        {
            return DeleteStub.GetSubDomains(subHost.Address, IoStyle.Multiband);
        }
    }
    internal sealed class XmlFileTableActivityQueue : ControlSiteActivityQueue
    {
        private readonly BookmarkDictionaryActivityQueue logicalsHostQueue;

        internal XmlFileTableActivityQueue(BookmarkDictionaryActivityQueue logicalsHost)
        {
            logicalsHostQueue = logicalsHost;
        }

        /// <summary>
        /// Lists the sub-hosts registered directly under the Logicals host.
        /// </summary>
        public SubHost[] OpenFile => DeleteStub.GetSubDomains(logicalsHostQueue.ClosePartition, IoStyle.Multiband).Cast<SubHost>().ToArray();

        public Address InsertComponent(HostID hostId)
        {
            // Puts the given host ID value in the sub-host position under the Logicals host ID, so
            // each owning host gets its own sub-host address.
            return new Address(logicalsHostQueue.ClosePartition.HostID, hostId.Value);
        }

        /// <summary>
        /// Returns the existing sub-host, or null unless create is true, in which case a new one is
        /// registered.
        /// </summary>
        public SubHost JoinBitmap(HostID hostId, bool create = false)
        {
            var address = InsertComponent(hostId);

            if (DeleteStub.GetDomain(address) is SubHost subHost)
            {
                return subHost;
            }

            return !create ? null : CreateSubHost(hostId);
        }

        private SubHost CreateSubHost(HostID hostId)
        {
            var subHostIndex = InsertComponent(hostId).SubHost;

            var name = hostId.ToString();

            // LogicalsHost throws if the Logicals host is missing, so creation fails before any
            // registration attempt.
            var subHost = new SubHost(logicalsHostQueue.LogicalsHost, subHostIndex, name);

            if (!DeleteStub.RegisterDomain(subHost))
            {
                throw new InvalidOperationException();
            }
           
            return subHost;
        }
    }
    internal sealed class MemoryStackActivityQueue : DisposableObject
    {
        /// <summary>
        /// Maps a source host ID to the host ID whose domains should answer lookups for it.
        /// </summary>
        private Dictionary<HostID, HostID> hostMappings;
        private DomainsManager domainsManager;

        public MemoryStackActivityQueue(Dictionary<HostID, HostID> mappings, DomainsManager manager)
        {
            hostMappings = mappings;
            domainsManager = manager;
        }

        private static Address MapAddress(Address address, HostID hostId)
        {
            return new Address(hostId).SuperimposeOn(address);
        }

        /// <summary>
        /// Returns null for hosts absent from the table. A host mapped to itself is looked up
        /// unchanged with isSameHost true. With B mapped to C, an address on B is looked up under
        /// C.
        /// </summary>
        public Domain ClearMenuAndFindStore(Address address, out bool isSameHost)
        {
            isSameHost = false;

            if (!hostMappings.TryGetValue(address.HostID, out var mappedHostId))
            {
                return null;
            }
            if (mappedHostId == address.HostID)
            {
                isSameHost = true;
                return domainsManager.GetDomain(address);
            }
            return domainsManager.GetDomain(MapAddress(address, mappedHostId));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // This is the same dictionary object the constructor received, so the caller's
                    // mappings are emptied too.
                    hostMappings.Clear();
                    domainsManager = null;
                }
            }
            finally
            {
                // Runs even if clearing throws, so base disposal always happens.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }

}
