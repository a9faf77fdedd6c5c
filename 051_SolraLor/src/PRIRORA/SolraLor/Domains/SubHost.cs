using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// A SubHost is a specific Host as specified by a subhost number
    /// </summary>
    [DataContract(Name = "SubHost")]
    public sealed class SubHost : Domain, IContainsDomains
    {
        /// <summary>
        /// Lets lookups run concurrently while Add, Remove and re-addressing take exclusive access.
        /// </summary>
        private ReaderWriterLockSlim rwSlotLock = new ReaderWriterLockSlim();
        private Dictionary<int, Slot> children = new Dictionary<int, Slot>();
        #region Properties
        /// <summary>
        /// Gets the slots as a dictionary.
        /// </summary>
        /// <value>
        /// The slots as a dictionary.
        /// </value>
        [DataMember]
        private Dictionary<int, Slot> Slots
        {
            // Hands out a copy so serialization and Dispose never enumerate the live dictionary.
            get { using (rwSlotLock.Read()) { return new Dictionary<int, Slot>(children); } }
            // Keeps the deserialized dictionary itself instead of copying it.
            set { using (rwSlotLock.Write()) { children = value; } }
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SubHost" /> class.
        /// </summary>
        /// <param name="host">The host the SubHost will belong to.</param>
        /// <param name="index">The index.</param>
        /// <param name="name">The name.</param>
        public SubHost(Host host, ushort index, string name)
            : base(index, host.Address.CreateNested(index), name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubHost" /> class.
        /// </summary>
        /// <param name="host">The host the SubHost will belong to.</param>
        /// <param name="index">The index.</param>
        public SubHost(Host host, ushort index)
            : this(host, index, index.ToString(CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubHost" /> class.
        /// Clones an existing SubHost.
        /// </summary>
        /// <param name="other">The other.</param>
        private SubHost(SubHost other)
            : base(other)
        {
            // Taking the source's read lock keeps its slots stable while each Slot is deep-cloned,
            // so the copy shares no Slot with the original.
            using (other.rwSlotLock.Read())
            {
                children = other.children.ToDictionary(
                    kvp => kvp.Key,
                    kvp => (Slot)kvp.Value.DeepClone());
            }
        }
        #endregion

        #region Operations

        /// <summary>
        /// Gets a structure that stores the subdomain at the time it is initialized.
        /// </summary>
        private Slot[] SubDomainArray
        {
            get
            {
                using (rwSlotLock.Read())
                {
                    // The array is sorted with NaturalSortComparer on Name, so for example "Slot2"
                    // comes before "Slot10", and it is a snapshot that callers can enumerate
                    // without holding the lock.
                    return children.Values.OrderBy(v => v.Name, NaturalSortComparer.Ascending).ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the domains that are children of this domain.  
        /// </summary>
        public IEnumerable<Domain> SubDomains { get { return SubDomainArray; } }

        /// <summary>
        /// Gets the arrangement of subDomains.
        /// </summary>
        public NetworkTypes.IODevice.Arrangement ArrangementOfSubDomains
        {
            // Always Sequential; unlike Slot, this arrangement is neither stored nor serialized.
            get { return NetworkTypes.IODevice.Arrangement.Sequential; }
        }

        internal override void AdjustParentAddress(IAddressed addressed)
        {
            Address = addressed.Address.CreateNested(Index);
            // Update the Address of all contained domains
            using (rwSlotLock.Write())
            {
                foreach (var slot in children.Values)
                {
                    slot.AdjustParentAddress(this);
                }
            }
        }

        /// <summary>
        /// Get the Slot that has the specified Address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        /// The domain, if the Address exists, NULL otherwise
        /// </returns>
        public Domain Get(Address address)
        {
            if (address.IsSubHost)
            {
                return this;
            }
            using (rwSlotLock.Read())
            {
                return children.ContainsKey(address.Slot) ? children[address.Slot].Get(address) : null;
            }
        }

        /// <summary>
        /// Adds a Domain to this SubHost, or to the Slot that contains its Address.
        /// </summary>
        /// <param name="subDomain">The Domain to add, must be a Slot when its Address is a Slot Address.</param>
        /// <returns>
        ///   <c>true</c> if the domain is added, <c>false</c> otherwise
        /// </returns>
        /// <exception cref="System.ArgumentException">If subDomain is not a Slot</exception>
        public bool Add(Domain subDomain)
        {
            var address = subDomain.Address;
            if (address.IsSlot)
            {
                var drive = subDomain as Slot;
                if (drive == null)
                {
                    throw new ArgumentException("Expected a Slot", "subDomain");
                }
                using (rwSlotLock.Write())
                {
                    // A slot-level address replaces any Slot already at that index, then gives it
                    // this SubHost's NetStatus and re-addresses it under this SubHost.
                    children[address.Slot] = drive;
                    drive.NetStatus = NetStatus;
                    drive.AdjustParentAddress(this);
                }
                return true;
            }

            // A write lock is held even when the add is only delegated, so the target Slot cannot
            // be removed while its Add is running.
            using (rwSlotLock.Write())
            {
                return children.ContainsKey(address.Slot) && children[address.Slot].Add(subDomain);
            }
        }

        /// <summary>
        /// Removes a Domain from this SubHost at a specified Address.  The Address must be for a Slot.
        /// </summary>
        /// <param name="address">The Address.</param>
        /// <returns>true if the Domain was removed, false otherwise</returns>
        public bool Remove(Address address)
        {
            using (rwSlotLock.Write())
            {
                return (address.IsSlot
                            ? children.Remove(address.Slot)
                            : children.ContainsKey(address.Slot) && children[address.Slot].Remove(address));
            }
        }

        /// <summary>
        /// Resolve a DomainName to an Address.
        /// </summary>
        /// <param name="domainName">The DomainName.</param>
        /// <param name="ioStyle">The IO Style.</param>
        /// <returns>
        /// The Address or FullyMasked if not found.
        /// </returns>
        public Address Resolve(DomainName domainName, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
        {
            var d = domainName.Slot;
            if (d != string.Empty)
            {
                using (rwSlotLock.Read())
                {
                    var first = children.Values.FirstOrDefault(slot => (slot.Name == d));
                    if (first != null)
                    {
                        return domainName.IsSlot ? first.Address : first.Resolve(domainName, ioStyle);
                    }
                }
            }
            return Address.FullyMasked;
        }
        #endregion

        public DomainName Lookup(Address address, List<string> fields)
        {
            // ushort.MaxValue in Slot marks an address with no slot component.
            if (address.Slot != ushort.MaxValue)
            {
                using(rwSlotLock.Read())
                {
                    Slot slot;
                    if(children.TryGetValue(address.Slot, out slot))
                    {
                        fields.Add(slot.Name);
                        return address.IsSlot ? new DomainName(fields) : slot.Lookup(address, fields);
                    }
                }
            }
            return DomainName.Blank;
        }

        protected override void HandleNetStatusChanged()
        {
            base.HandleNetStatusChanged();
            foreach (Domain slot in SubDomains)
            {
                slot.NetStatus = NetStatus;
            }
        }

        /// <summary>
        /// The serializer does not run constructors or field initializers, so the lock would
        /// otherwise be null after deserialization; it has to exist before the Slots setter uses
        /// it.
        /// </summary>
        [OnDeserializing]
        private void SetupReaderWriterLock(StreamingContext context)
        {
            rwSlotLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Name + " " + Address;
        }

        /// <summary>
        /// Dispose of resources held by the subhost
        /// </summary>
        /// <param name="disposing"> Indicates whether to dispose of managed resources as well. </param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Slots returns a copy taken under the read lock; remaining slots are only
                    // reported, not disposed.
                    var slots = Slots;
                    if (slots != null && slots.Count > 0)
                    {
                        TraceSource.TraceEvent(TraceEventType.Warning, 0, "SubHost being disposed but still has sub domains");
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region IDeepClonable Members

        /// <summary>
        /// Make a copy (deeply cloned) of this object.
        /// </summary>
        /// <returns>
        /// The copy
        /// </returns>
        public override object DeepClone()
        {
            return new SubHost(this);
        }
        #endregion

    }
}
