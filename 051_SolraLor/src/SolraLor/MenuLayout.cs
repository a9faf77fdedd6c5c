/*
 * Builds and looks up the domains behind logical devices in the shared domains manager.
 * EmulatorInvoker turns each ordered address set of a logical device into a numbered Io under a
 * slot and registers them together. DatabaseToken registers a single host named "Logicals" when it
 * is constructed, and later resolves that host by name. OutlineConverter maps an address to a
 * domain through a host redirect table. DatabaseProvider is a base whose name lookups return fixed
 * values, so a subclass only has to supply Get.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#endregion

namespace SolraLor {
    sealed class EmulatorInvoker : LineConverter {
        public EmulatorInvoker()
        {

        }
        /// <summary>
        /// Returns each new Io keyed to the address set it came from. The Io index is the set's
        /// position plus one, so the third set (index 2) gets Io 3.
        /// </summary>
        public Dictionary<Io, OrderedAddressSet> AllocateDevice(Slot slot, LogicalDevice logicalDevice)
        {
            Dictionary<Io, OrderedAddressSet> dictionary =
                logicalDevice.OrderedAddressSets
                    .Select((set, index) => new ServerQueue<OrderedAddressSet, Io>(set, CreateIo(slot, index, set)))
                    .ToDictionary(i => i.io, i => i.orderedComponentSet);
            Domain[] array = dictionary.Keys.ToArray<Domain>();
            // Whatever Register hands back is treated as the domains that failed. Any leftover
            // aborts the whole allocation, and the exception message lists their names.
            Domain[] array2 = UpdateQueue.Register(array).ToArray();
            if (array2.Length != 0) {
                throw new InvalidOperationException(
                    "Failed to register logical IO domains: " + array2.AsString(false, true, " "));
            }
            return dictionary;
        }
        static Io CreateIo(
            Slot slot, int index, OrderedAddressSet addressSet)
        {
            return new Io(slot,
                (ushort)(index + 1), addressSet.IoStyle,
                addressSet.CarriedSignals.ToDescription(), addressSet.CarriedSignals,
                addressSet.SummingCount);
        }
    }
    sealed class DatabaseToken : LineConverter, IProvidesLogicalsHost {
        const string LogicalsName = "Logicals";
        /// <summary>
        /// Registration happens in the constructor, so a failure to add the host throws when the
        /// object is built rather than on first use.
        /// </summary>
        internal DatabaseToken()
        {
            RegisterHost();
        }
        public Address JoinGroup {
            get {
                // Resolves the fixed name "Logicals" on every read. Nothing is cached, so the
                // result follows whatever the manager currently holds.
                return UpdateQueue.Resolve(new DomainName(LogicalsName),
                    RoutingAssignerArgs.IoStyle.Undetermined);
            }
        }
        /// <exception cref="InvalidOperationException">Logicals Host is not properly registered</exception>
        public Host LogicalsHost {
            get {
                Address joinGroup = JoinGroup;
                // Fails unless the resolved address is a host ID and the domain stored there is a
                // Host.
                if (joinGroup.IsHostID && UpdateQueue.GetDomain(joinGroup) is Host result) {
                    return result;
                }
                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }
        /// <exception cref="InvalidOperationException">Logicals host domain could not be registered</exception>
        void RegisterHost()
        {
            DeviceID hostId = new DeviceID(LogicalsName);
            IODevice.Classification deviceClassification = new IODevice.Classification(LogicalsName, false);
            // The host is marked online before registration, so it is visible as online from the
            // moment it is added.
            Host host = new Host(LogicalsName, hostId, deviceClassification) {
                NetStatus = NetworkStatus.Online
            };
            if (!UpdateQueue.RegisterDomain(host)) {
                throw new InvalidOperationException("Logicals host domain could not be registered");
            }
        }
    }
    static class ActionLayout {
        /// <summary>
        /// True when any address in any of the device's ordered sets matches through EqualsOrNests.
        /// A device with no sets gives false.
        /// </summary>
        public static bool ConnectConfig(this LogicalDevice logicalDevice, Address address)
        {
            return logicalDevice.OrderedAddressSets.Select(i => i.AddressesByIndex.Values)
                .Any(
                    i => i.Any(address.EqualsOrNests));
        }
    }
    sealed class OutlineConverter : DisposableObject {
        Dictionary<HostID, HostID> hostRedirects;
        DomainsManager domainsManager;
        public OutlineConverter(
            Dictionary<HostID, HostID> hostRedirects, DomainsManager domainsManager)
        {
            this.hostRedirects = hostRedirects;
            this.domainsManager = domainsManager;
        }
        static Address Redirect(Address address, HostID hostId)
        {
            return new Address(hostId).SuperimposeOn(address);
        }
        /// <summary>
        /// An unmapped host gives null with isDirect false. A host mapped to itself is looked up
        /// unchanged with isDirect true. Any other mapping looks the address up again under the
        /// target host.
        /// </summary>
        public Domain ReplaceTextFile(Address address, out bool isDirect)
        {
            isDirect = false;
            if (!hostRedirects.TryGetValue(address.HostID, out var value)) {
                return null;
            }
            if (value == address.HostID) {
                isDirect = true;
                return domainsManager.GetDomain(address);
            }
            return domainsManager.GetDomain(Redirect(address, value));
        }
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try {
                if (canDisposeManagedResources) {
                    // hostRedirects is the same dictionary instance passed to the constructor, so
                    // clearing it also empties it for the caller. The finally block makes the base
                    // dispose run even if this part throws.
                    hostRedirects.Clear();
                    domainsManager = null;
                }
            }
            finally {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
    abstract class DatabaseProvider : IGetsDomains {
        public abstract Domain Get(Address address);
        protected DatabaseProvider()
        {

        }
        /// <summary>
        /// Resolve and Lookup ignore their arguments and always return Address.FullyMasked and
        /// DomainName.Blank.
        /// </summary>
        public Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle)
        {
            return Address.FullyMasked;
        }
        public DomainName Lookup(Address address, List<string> fields)
        {
            return DomainName.Blank;
        }
    }
}
