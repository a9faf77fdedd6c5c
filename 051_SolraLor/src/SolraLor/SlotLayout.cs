/*
 * Manages slots for logical devices under per-owner sub-hosts of the Logicals host, and routes
 * address mappings through a locked partition collection. AssemblyProvider finds or creates a
 * SubHost whose address combines the Logicals host ID with an owner's host ID. AspectHelper builds
 * on it to list, find, create and remove Slot domains, and picks new slot indices with the
 * ImageTree extension. ActivitySerializer wraps a PartitionCollection behind a caller-supplied
 * ReaderWriterLockSlim. Changes take the write lock and lookups take the read lock. Partition
 * events are re-raised as its own RegisteredAffinity and DeregisteredAffinity events.
 */
#region

using System;
using System.Collections;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Device = PRIRORA.SolraLor.Domains.Domain;
using Enumerable = System.Linq.Enumerable;

#endregion

namespace SolraLor {
    static class ImageTree {
        public static ushort ConnectConfig(this DomainsManager domainsManager, Device parent)
        {
            // Collects the indices already used by parent's direct sub-domains.
            ushort[] array = domainsManager.GetSubDomains(parent.Address, RoutingAssignerArgs.IoStyle.Undetermined, Signals.None)
                .Select(i => i.Index).ToArray();
            // Returns the lowest index from 1 to 65534 that no sub-domain uses, or 0 when all are
            // taken. With children at 1, 2 and 4 it returns 3.
            return (from i in Enumerable.Range(1, (int)ushort.MaxValue - 1)
                    select (ushort)i).Except(array)
                .FirstOrDefault();
        }
    }
    sealed class AspectHelper : LineConverter {
        readonly AssemblyProvider subHostProvider;
        internal AspectHelper(AssemblyProvider subHostProvider)
        {
            this.subHostProvider = subHostProvider;
        }
        public Slot[] UncheckPackage {
            get {
                // The typed range variable casts every sub-domain to Slot, so a child of any other
                // kind under a sub-host throws instead of being skipped.
                return (from Slot i in
                        subHostProvider.JoinMemory.SelectMany(GetSlots)
                    select i).ToArray();
            }
        }
        public bool UnregisterMenu(Address address)
        {
            // True only for a slot address whose sub-host already exists and whose domain is a
            // Slot.
            return address.IsSlot && FindPage(address) != null;
        }
        public Slot FindPage(Address address)
        {
            HostID subHost = new HostID(address.SubHost);
            // Looks the sub-host up without creating it, so querying an unknown address never adds
            // domains.
            if (subHostProvider.ClosePath(subHost, false) == null) {
                return null;
            }
            if (UpdateQueue.GetDomain(address) is Slot result) {
                return result;
            }
            return null;
        }
        /// <exception cref="InvalidOperationException">Failed to recover logicals sub-host domain</exception>
        /// <exception cref="InvalidOperationException">Failed to register new slot domain</exception>
        public Slot ResolveActivity(LogicalDevice logicalDevice)
        {
            // Passing true creates the owner's sub-host if it is missing, so the first device of
            // an owner brings its sub-host into being.
            SubHost subHost = subHostProvider.ClosePath(logicalDevice.OwningHostId, true);
            if (subHost == null) {
                throw new InvalidOperationException("Failed to recover logicals sub-host domain");
            }
            // The new slot takes the lowest free index under that sub-host and is named after the
            // logical device.
            ushort num = UpdateQueue.ConnectConfig(subHost);
            Slot slot = num == 0 ? null : new Slot(subHost, num, logicalDevice.Name, IODevice.Arrangement.Logical);
            if (!UpdateQueue.RegisterDomain(slot)) {
                throw new InvalidOperationException("Failed to register new slot domain");
            }
            return slot;
        }
        public bool FindResource(Slot slot)
        {
            Address address = slot.Address;
            // An address that is not an existing slot gives false without touching the manager.
            if (!UnregisterMenu(address)) {
                return false;
            }
            // A slot that was found but whose Deregister result has zero count throws instead of
            // returning false.
            if (UpdateQueue.Deregister(new Address[] { address }).Count == 0) {
                throw new InvalidOperationException("Valid slot domain could not be deregistered");
            }
            return true;
        }
        System.Collections.Generic.IEnumerable<Device> GetSlots(SubHost subHost)
        {
            return UpdateQueue.GetSubDomains(subHost.Address, RoutingAssignerArgs.IoStyle.Undetermined, Signals.None);
        }
    }
    sealed class AssemblyProvider : LineConverter {
        readonly DatabaseToken logicalsProvider;
        internal AssemblyProvider(DatabaseToken logicalsProvider)
        {
            this.logicalsProvider = logicalsProvider;
        }
        public SubHost[] JoinMemory {
            get {
                // Each sub-domain of the Logicals host address is cast to SubHost, so a child of
                // any other kind throws.
                return (from SubHost i in UpdateQueue.GetSubDomains(logicalsProvider.JoinGroup,
                        RoutingAssignerArgs.IoStyle.Undetermined, Signals.None)
                    select i).ToArray();
            }
        }
        public Address FindOptions(HostID hostId)
        {
            // The owner's host ID value becomes the second part of an address under the Logicals
            // host, so each owner maps to one fixed sub-host address.
            return new Address(logicalsProvider.JoinGroup.HostID, hostId.Value);
        }
        public SubHost ClosePath(HostID hostId, bool create = false)
        {
            Address address = FindOptions(hostId);
            // Returns the existing sub-host. Otherwise it returns null, or a newly registered
            // sub-host when create is true.
            if (UpdateQueue.GetDomain(address) is SubHost result) {
                return result;
            }
            if (!create) {
                return null;
            }
            return CreateSubHost(hostId);
        }
        SubHost CreateSubHost(HostID hostId)
        {
            // Reads the sub-host number from the same address ClosePath looks up, so a created
            // sub-host is found there on the next call.
            ushort srcValue = FindOptions(hostId).SubHost;
            string label = hostId.ToString();
            // LogicalsHost throws unless the Logicals host is registered, so the DatabaseToken
            // must have been built successfully.
            SubHost subHost = new SubHost(logicalsProvider.LogicalsHost, srcValue, label);
            if (!UpdateQueue.RegisterDomain(subHost)) {
                throw new InvalidOperationException();
            }
            return subHost;
        }
    }
    sealed class ActivitySerializer : IRegistersAffinities {
        readonly PartitionCollection partitions;
        readonly ReaderWriterLockSlim syncLock;
        EventHandler<MappingEventArgs> registeredAffinity;
        EventHandler<MappingEventArgs> deregisteredAffinity;
        public ActivitySerializer(MenuItemAttribute attribute, ReaderWriterLockSlim syncLock)
            : this(new PartitionCollection(attribute), syncLock)
        {

        }
        /// <summary>
        /// The child gets its own PartitionCollection, constructed with the parent's partitions,
        /// and uses whichever lock object is passed in.
        /// </summary>
        public ActivitySerializer(MenuItemAttribute attribute, ReaderWriterLockSlim syncLock,
            ActivitySerializer parent) : this(new PartitionCollection(attribute, parent.partitions),
            syncLock)
        {

        }
        ActivitySerializer(PartitionCollection partitions, ReaderWriterLockSlim syncLock)
        {
            this.syncLock = syncLock;
            this.partitions = partitions;
            // Partition events are re-raised as this object's own events, with this object as the
            // sender.
            this.partitions.dataList += OnPartitionRegistered;
            this.partitions.parentNames += OnPartitionDeregistered;
        }
        bool IRegistersAffinities.Register(Address address, Address target)
        {
            // The write lock covers only the partition change. ExtractActivator and UpdateQueue
            // below take no lock of their own, unlike these interface members.
            syncLock.EnterWriteLock();
            try {
                return ExtractActivator(address, target);
            }
            finally {
                syncLock.ExitWriteLock();
            }
        }
        internal bool ExtractActivator(Address address, Address target)
        {
            return partitions.UpdateQueue(address, target);
        }
        bool IRegistersAffinities.Deregister(Address address)
        {
            syncLock.EnterWriteLock();
            try {
                return UpdateQueue(address);
            }
            finally {
                syncLock.ExitWriteLock();
            }
        }
        internal bool UpdateQueue(Address address)
        {
            return partitions.EditFile(address);
        }
        public Domain Lookup(Address address)
        {
            syncLock.EnterReadLock();
            try {
                Domain result = partitions.OpenWindow(address);
                // A hit whose address equals the queried one is ignored, so only a mapping to a
                // different domain counts.
                if (result != null && result.Address != address) {
                    return result;
                }
                // JoinGroup is tried only when OpenWindow gave nothing usable; null means neither
                // gave a different domain.
                result = partitions.JoinGroup(address);
                if (result != null && result.Address != address) {
                    return result;
                }
                return null;
            }
            finally {
                syncLock.ExitReadLock();
            }
        }
        public event EventHandler<MappingEventArgs> RegisteredAffinity {
            add {
                EventHandler<MappingEventArgs> eventHandler = registeredAffinity;
                EventHandler<MappingEventArgs> eventHandler2;
                // Lock-free add: combine the new handler with the current delegate list and swap
                // it in only if no other thread changed the field meanwhile, retrying otherwise.
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<MappingEventArgs> value2 = (EventHandler<MappingEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref registeredAffinity, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            remove {
                EventHandler<MappingEventArgs> eventHandler = registeredAffinity;
                EventHandler<MappingEventArgs> eventHandler2;
                // Same compare-and-swap loop as add, using Delegate.Remove.
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<MappingEventArgs> value2 = (EventHandler<MappingEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref registeredAffinity, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
        }
        void OnRegisteredAffinity(MappingEventArgs e)
        {
            // The null-conditional invoke reads the field once, so a handler removed concurrently
            // cannot cause a call on null.
            registeredAffinity?.Invoke(this, e);
        }
        public event EventHandler<MappingEventArgs> DeregisteredAffinity {
            add {
                EventHandler<MappingEventArgs> eventHandler = deregisteredAffinity;
                EventHandler<MappingEventArgs> eventHandler2;
                // Same lock-free combine loop as RegisteredAffinity, applied to the deregistration
                // handlers.
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<MappingEventArgs> value2 = (EventHandler<MappingEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref deregisteredAffinity, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            remove {
                EventHandler<MappingEventArgs> eventHandler = deregisteredAffinity;
                EventHandler<MappingEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<MappingEventArgs> value2 = (EventHandler<MappingEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref deregisteredAffinity, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
        }
        void OnDeregisteredAffinity(MappingEventArgs e)
        {
            deregisteredAffinity?.Invoke(this, e);
        }
        void OnPartitionRegistered(object sender, MappingEventArgs e)
        {
            OnRegisteredAffinity(e);
        }
        void OnPartitionDeregistered(object sender, MappingEventArgs e)
        {
            OnDeregisteredAffinity(e);
        }
    }
}
