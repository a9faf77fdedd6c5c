/*
 * Models a host domain that owns sub-hosts keyed by sub-host number, along with aliases, a device
 * ID, a classification, a grouping ID and an audio sample rate, all persisted through data
 * contracts. Address lookup, name resolution and reverse lookup handle the sub-host part of an
 * address here and hand deeper parts to the matching sub-host. Two reader-writer locks guard the
 * alias array and the sub-host table, and the public accessors hand out copies taken under those
 * locks. Net-status and address changes are pushed down to each sub-host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Threading;

using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains
{
    [DataContract(Name = "Host")]
    [KnownType(typeof(DeviceID))]
    [KnownType(typeof(NetworkTypes.IODevice.Classification))]
    [KnownType(typeof(Alias))]
    [KnownType(typeof(PRIRORA.SolraLor.Groups.GroupingID))]
    public sealed class Host : Domain, IContainsDomains, IGroupable
    {
        private Alias[] m_aliases;

        /// <summary>
        /// Keyed by the SubHost field of each sub-host's address; read and written only under
        /// m_rwLockForSubHosts.
        /// </summary>
        private IndexedDictionary<int, SubHost> m_subHosts;

        private DeviceID m_deviceID;

        [DataMember]
        private NetworkTypes.IODevice.Classification m_classification = NetworkTypes.IODevice.Classification.None;

        /// <summary>
        /// Not serialized; OnDeserializing recreates both locks because data contract
        /// deserialization skips field initializers and would otherwise leave them null.
        /// </summary>
        private ReaderWriterLockSlim m_rwLockForAliases = new ReaderWriterLockSlim();

        private ReaderWriterLockSlim m_rwLockForSubHosts = new ReaderWriterLockSlim();

        [DataMember(Name = "GroupID")] 
        private GroupingID m_groupingID;

        /// <summary>
        /// The host starts at the default host ID address; DisableToolboxAndAddCommand or
        /// AdjustParentAddress later derive the real address from Index.
        /// </summary>
        public Host(string name, DeviceID deviceId, NetworkTypes.IODevice.Classification classification)
            : base(HostID.Default.Value, new Address(HostID.Default), name)
        {
            PriroraAssert.Assert(name != null, $"!{nameof(ReferenceEquals)}({nameof(name)}, null)");

            m_aliases = new Alias[0];
            m_subHosts = new IndexedDictionary<int, SubHost>();

            DeviceID       = deviceId;
            Classification = classification;

            GroupingID = GroupingID.None;
        }

        /// <summary>
        /// Copy used by DeepClone: aliases, sub-hosts and the grouping ID are deep-cloned, while
        /// DeviceID, Classification and AudioSampleRate are assigned directly.
        /// </summary>
        private Host(Host other)
            : base(other)
        {
            PriroraAssert.Assert(other != null, $"{nameof(other)} != null");

            m_aliases = other.Aliases.DeepClones().ToArray();

            using (other.m_rwLockForSubHosts.Read())
            {
                // The sub-host table is read under the source's lock and each SubHost is cloned,
                // so the copy shares no sub-host objects with the source.
                m_subHosts = new IndexedDictionary<int, SubHost>(other.m_subHosts.ToDictionary().ToDictionary(
                    kvp => kvp.Key,
                    kvp => (SubHost)kvp.Value.DeepClone()));
            }

            DeviceID       = other.DeviceID;
            Classification = other.Classification;
            GroupingID     = (GroupingID)other.GroupingID.DeepClone();
            AudioSampleRate = other.AudioSampleRate;
        }

        /// <summary>
        /// Names that ValidateName rejects for a host, which here is just LocalHostName.
        /// </summary>
        public static IEnumerable<string> ReservedNames
        {
            get
            {
                yield return LocalHostName;
            }
        }

        internal static string LocalHostName => "LOCALHOST";

        /// <summary>
        /// The getter returns a copy and the setter stores a copy, turning null into an empty
        /// array, so no caller ever holds the live array.
        /// </summary>
        [DataMember(Order = 1)]
        internal Alias[] Aliases
        {
            get
            {
                using (m_rwLockForAliases.Read())
                {
                    return m_aliases.ToArray();
                }
            }

            set
            {
                using (m_rwLockForAliases.Write())
                {
                    m_aliases = value != null
                        ? value.ToArray()
                        : new Alias[0];
                }
            }
        }

        /// <summary>
        /// Serialized as SubHosts; the getter snapshots the table into a plain dictionary and the
        /// setter replaces the whole table, which is how deserialization and ReOrderSubHosts
        /// install it.
        /// </summary>
        [DataMember(Name = "SubHosts", Order = 2)]
        private Dictionary<int, SubHost> SubHosts
        {
            get
            {
                using (m_rwLockForSubHosts.Read())
                {
                    return m_subHosts.ToDictionary();
                }
            }

            set
            {
                using (m_rwLockForSubHosts.Write())
                {
                    m_subHosts = new IndexedDictionary<int, SubHost>(value);
                }
            }
        }

        [DataMember(Order = 3)]
        public DeviceID DeviceID
        {
            get => m_deviceID;
            internal set => m_deviceID = value;
        }

        public NetworkTypes.IODevice.Classification Classification
        {
            get => m_classification;

            // ClassificationChanged fires only when the value really differs, so assigning the
            // same classification again is silent.
            set
            {
                PriroraAssert.Assert(value != null, $"{nameof(value)} != null");

                if (!value.Equals(m_classification))
                {
                    m_classification = value;
                    OnClassificationChanged();
                }
            }
        }

        public event EventHandler ClassificationChanged;

        private void OnClassificationChanged()
        {
            ClassificationChanged?.Invoke(this, EventArgs.Empty);
        }

        public GroupingID GroupingID
        {
            get => m_groupingID;

            // Unlike Classification, GroupingIDChanged fires on every assignment, even an
            // unchanged one, carrying the new and old values.
            set
            {
                var oldValue = m_groupingID;

                m_groupingID = value;
                OnGroupingIDChanged(new GroupingIDEventArgs(value, oldValue));
            }
        }

        /// <summary>
        /// Hands the reorder function a snapshot, asserts the result holds the same key/value pairs
        /// in the same count, then installs it; e.g. {1:A, 2:B} returned as {2:B, 1:A} passes,
        /// while dropping B fails the count check.
        /// </summary>
        public void ReOrderSubHosts(Func<Dictionary<int, SubHost>, Dictionary<int, SubHost>> reorder)
        {
            PriroraAssert.Assert(reorder != null);
            var reOrdered = reorder(SubHosts);
            PriroraAssert.Assert(PriroraAssert.ForAll(m_subHosts.ToDictionary(), kvp => reOrdered.Contains(kvp)));
            PriroraAssert.Assert(reOrdered.Count == m_subHosts.Count);
            SubHosts = reOrdered;
        }

        public event EventHandler<GroupingIDEventArgs> GroupingIDChanged;

        private void OnGroupingIDChanged(GroupingIDEventArgs e)
        {
            GroupingIDChanged?.Invoke(this, e);
        }

        [DataMember] 
        public SampleRate AudioSampleRate { get; set; }

        public IEnumerable<Domain> SubDomains
        {
            get
            {
                using (m_rwLockForSubHosts.Read())
                {
                    // A copy of the values is taken under the read lock, so enumeration never
                    // touches the live table.
                    return m_subHosts.Values.ToArray();
                }
            }
        }

        public NetworkTypes.IODevice.Arrangement ArrangementOfSubDomains => NetworkTypes.IODevice.Arrangement.ComponentWise;

        /// <summary>
        /// Host-level addresses return this host; otherwise the sub-host number picks the child,
        /// which resolves the rest, and an unknown number gives null.
        /// </summary>
        public Domain Get(Address address)
        {
            if (address.IsHostID)
            {
                return this;
            }

            using (m_rwLockForSubHosts.Read())
            {
                return m_subHosts.ContainsKey(address.SubHost)
                    ? m_subHosts[address.SubHost].Get(address)
                    : null;
            }
        }

        /// <summary>
        /// A sub-host-level address inserts or replaces the SubHost at that number; a deeper
        /// address is forwarded to the existing sub-host and gives false when that sub-host is
        /// absent.
        /// </summary>
        public bool Add(Domain subDomain)
        {
            var subDomainAddress = subDomain.Address;
            if (subDomainAddress.IsSubHost)
            {
                var subhost = subDomain as SubHost;
                if (subhost == null)
                {
                    // A sub-host-level domain must be a SubHost to be stored in the table.
                    throw new ArgumentException("Expected a SubHost", nameof(subDomain));
                }

                using (m_rwLockForSubHosts.Write())
                {
                    m_subHosts[subDomainAddress.SubHost] = subhost;
                    // The new sub-host takes this host's net status and re-bases its address while
                    // the write lock still keeps readers out.
                    subhost.NetStatus = NetStatus;
                    subhost.AdjustParentAddress(this);
                }

                return true;
            }

            using (m_rwLockForSubHosts.Write())
            {
                return m_subHosts.ContainsKey(subDomainAddress.SubHost) && m_subHosts[subDomainAddress.SubHost].Add(subDomain);
            }
        }

        /// <summary>
        /// A sub-host address drops that entry and reports whether it existed; deeper addresses are
        /// removed by the owning sub-host, or false if it is missing.
        /// </summary>
        public bool Remove(Address address)
        {
            using (m_rwLockForSubHosts.Write())
            {
                if (address.IsSubHost)
                {
                    return m_subHosts.Remove(address.SubHost);
                }

                return m_subHosts.ContainsKey(address.SubHost) && m_subHosts[address.SubHost].Remove(address);
            }
        }

        [SuppressMessage("ReSharper", "VariableHidesOuterVariable")]
        public Address Resolve(DomainName domainName, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
        {
           var name = domainName.SubHost;
            if (name != string.Empty)
            {
                using (m_rwLockForSubHosts.Read())
                {
                    var subHost = m_subHosts.Values.FirstOrDefault(sh => sh.Name == name);
                    if (subHost != null)
                    {
                        return domainName.IsSubHost
                            ? subHost.Address
                            : subHost.Resolve(domainName, ioStyle);
                    }
                }
            }

            return Address.FullyMasked;
        }

        /// <summary>
        /// Reverse of Resolve: appends the sub-host name to fields, which the caller's list
        /// receives, then builds the name or lets the sub-host append deeper parts; a masked
        /// (ushort.MaxValue) or unknown sub-host gives Blank.
        /// </summary>
        public DomainName Lookup(Address address, List<string> fields)
        {
            if (address.SubHost != ushort.MaxValue) // not masked
            {
                using (m_rwLockForSubHosts.Read())
                {
                    if (m_subHosts.TryGetValue(address.SubHost, out var subHost))
                    {
                        fields.Add(subHost.Name);
                        return address.IsSubHost
                            ? new DomainName(fields)
                            : subHost.Lookup(address, fields);
                    }
                }
            }

            return DomainName.Blank;
        }

        [OnDeserializing]
        private new void OnDeserializing(StreamingContext ctx)
        {
            m_rwLockForAliases = new ReaderWriterLockSlim();
            m_rwLockForSubHosts = new ReaderWriterLockSlim();
        }

        [OnDeserialized]
        private new void OnDesrialized(StreamingContext ctx)
        {
            foreach (var subDomain in SubDomains)
            {
                subDomain.NetStatus = NetStatus;
            }
        }

        protected override bool ValidateName(string name)
        {
            return !ReservedNames.Contains(name);
        }

        /// <summary>
        /// SubDomains is a snapshot, so the loop holds no lock while each sub-host takes on the new
        /// status.
        /// </summary>
        protected override void HandleNetStatusChanged()
        {
            base.HandleNetStatusChanged();

            foreach (var subDomain in SubDomains)
            {
                subDomain.NetStatus = NetStatus;
            }
        }

        /// <summary>
        /// Sets Index, derives the host address from it, then re-bases every sub-host's address on
        /// the new one.
        /// </summary>
        internal void DisableToolboxAndAddCommand(ushort index)
        {
            Index = index;
            Address = new Address(new HostID(Index));

            UpdateSubHostAddresses();
        }

        /// <summary>
        /// The parent argument is ignored: a host's address depends only on its own Index.
        /// </summary>
        internal override void AdjustParentAddress(IAddressed other)
        {
            Address = new Address(new HostID(Index));

            UpdateSubHostAddresses();
        }

        private void UpdateSubHostAddresses()
        {
            // The write lock keeps adds and removes out while sub-host addresses are rewritten.
            using (m_rwLockForSubHosts.Write())
            {
                foreach (var subHost in m_subHosts.Values)
                {
                    subHost.AdjustParentAddress(this);
                }
            }
        }

        public override string ToString()
        {
            return $"{DeviceID}: '{Name}' ({Classification})";
        }

        protected override IEnumerable<string> GetVerboseStringParts()
        {
            yield return "Device ID: "      + DeviceID;
            yield return "Classification: " + Classification;
            var groupingID = GroupingID;
            // The group line appears only when a grouping ID is set and is not None.
            if (groupingID != null && groupingID != GroupingID.None)
            {
                yield return "Group: " + groupingID;
            }
        }

        /// <summary>
        /// Logs a warning when sub-hosts remain, drops GroupingIDChanged subscribers, and the
        /// finally block still runs base.Dispose if that work throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    var subHosts = SubHosts;
                    if (subHosts != null && subHosts.Count > 0)
                    {
                        TraceSource.TraceEvent(TraceEventType.Warning, 0, "Host being disposed but still has sub domains");
                    }

                    GroupingIDChanged = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public override object DeepClone() => new Host(this);
    }
}
