using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Linq;
using System.Xml.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// A Slot aggregates a sequence of IOs which are children of a SubHost.
    /// </summary>
    [DataContract(Name = "Slot")]
    public sealed class Slot : Domain, IContainsDomains
    {
        // Default to interlaces to retain legacy behavior
        private const NetworkTypes.IODevice.Arrangement defaultIOArrangement = NetworkTypes.IODevice.Arrangement.Interlaced;

        private NetworkTypes.IODevice.Arrangement ioArrangement;
        // Use IndexedDictionary as children need to be accessed by index and in order they were added
        private IndexedDictionary<int, Io> children = new IndexedDictionary<int, Io>();

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="Slot" /> class.
        /// </summary>
        /// <param name="subHost">The subHost the Slot will belong to.</param>
        /// <param name="index">The index.</param>
        /// <param name="name">The name.</param>
        /// <param name="ioArrangement">The arrangement of ios under the subHost to which this drive belongs.</param>
        public Slot(SubHost subHost, ushort index, string name,
            NetworkTypes.IODevice.Arrangement ioArrangement = defaultIOArrangement )
            : base(index, subHost.Address.CreateNested(index), name)
        {
            // Runs after the base constructor, which already dereferenced subHost.Address, so a
            // null subHost fails there with a NullReferenceException before this assertion is
            // reached.
            PriroraAssert.Assert((subHost != null), "subHost != null");
            PriroraAssert.Assert((name != null), "name != null");
            ArrangementOfSubDomains = ioArrangement;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Slot" /> class.
        /// Clones an existing Slot.
        /// </summary>
        /// <param name="other">The other.</param>
        private Slot(Slot other)
            : base(other)
        {
            PriroraAssert.Assert((other != null), "other != null");
            // Holding the source's lock keeps its children from changing while the copy is taken;
            // each Io is deep-cloned so the copy and the original share no Io instances.
            lock(other.children)
            {
                children = new IndexedDictionary<int, Io>(other.children.ToDictionary().ToDictionary(
                    kvp => kvp.Key,
                    kvp => (Io)kvp.Value.DeepClone()));
            }
            // Copied after the children so the clone keeps the source's arrangement instead of the
            // default.
            ArrangementOfSubDomains = other.ArrangementOfSubDomains;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the serialized io items.
        /// </summary>
        /// <value>
        /// The serialized io items.
        /// </value>
        [DataMember]
        private Dictionary<int, Io> IOItems
        {
            // Returns a new dictionary built while the lock is held, so serialization sees a
            // consistent set of IOs.
            get { lock (children) { return children.ToDictionary(); } }
            // Replaces the whole collection rather than merging; during deserialization this is
            // the only source of children.
            set { children = new IndexedDictionary<int, Io>(value); }
        }

        /// <summary>
        /// Gets the domains that are children of this domain.  
        /// These will either be Slots (for a SubHost) or IOs (for a Slot).
        /// </summary>
        public IEnumerable<Domain> SubDomains
        {
            // The lock covers only fetching the Values view; callers that enumerate it later do so
            // without the lock, so concurrent Add or Remove can disturb their enumeration.
            get { lock(children) { return children.Values; } }
        }

        /// <summary>
        /// Gets the arrangement of subDomains.
        /// </summary>
        [DataMember(IsRequired = false)]  // For back-compat deserialization
        public NetworkTypes.IODevice.Arrangement ArrangementOfSubDomains
        { 
            get { return ioArrangement; }
            set { ioArrangement = value; }
        }
        #endregion

        #region Serialization support

        /// <summary>
        /// Ensures the arrangement of sub domains is set in case it was missing during deserialization.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        [OnDeserializing]
        private void EnsureCorrectArrangementOfSubDomains(StreamingContext context)
        {
            // Runs before the members are read, so data without ArrangementOfSubDomains keeps
            // Interlaced, while data that has the member overwrites it afterwards.
            ArrangementOfSubDomains = defaultIOArrangement;
        }

        #endregion
        #region Operations

        /// <summary>
        /// Sets the outer Domain inheriting a new address and all subDomains correspondingly updating their addresses
        /// </summary>
        /// <param name="addressed">The addressed.</param>
        internal override void AdjustParentAddress(IAddressed addressed)
        {
            // The Address must be rebuilt from the parent first, because each Io derives its own
            // address from this Slot's new Address.
            Address = addressed.Address.CreateNested(Index);
            // Update the Address of all contained domains
            lock (children)
            {
                foreach (Io io in children.Values)
                {
                    io.AdjustParentAddress(this);
                }
            }
        }

        /// <summary>
        /// Get the Io that has the specified Address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        /// The domain, if the Address exists, NULL otherwise
        /// </returns>
        public Domain Get(Address address)
        {
            // A slot-level address stops here; deeper addresses are passed on to the Io at
            // IOIndex.
            if (address.IsSlot)
            {
                return this;
            }
            lock(children)
            {
                return children.ContainsKey(address.IOIndex) ? children[address.IOIndex].Get(address) : null;
            }
        }

        /// <summary>
        /// Adds a Domain to this Slot, or to the IO that contains its Address.
        /// </summary>
        /// <param name="subDomain">The Domain to add, must be an IO when its Address is an IO Address.</param>
        /// <returns>
        ///   <c>true</c> if the domain is added, <c>false</c> otherwise
        /// </returns>
        /// <exception cref="System.ArgumentException">If subDomain is not an IO</exception>
        public bool Add(Domain subDomain)
        {
            var address = subDomain.Address;
            // An IO-level address replaces any Io already at that index rather than failing on a
            // duplicate, and it always reports true.
            if (address.IsIO)
            {
                var io = subDomain as Io;
                if(io == null)
                {
                    throw new ArgumentException("Expected an IO", "subDomain");
                }
                lock (children)
                {
                    children[address.IOIndex] = io;
                    // The new Io inherits the slot's NetStatus and is re-addressed under this
                    // slot, so a domain built for another parent takes on this slot's path.
                    io.NetStatus = NetStatus;
                    io.AdjustParentAddress(this);
                }
                return true;
            }

            lock (children)
            {
                // Deeper addresses go to the owning Io; if no Io has that index, nothing is added
                // and false is returned.
                return children.ContainsKey(address.IOIndex) && children[address.IOIndex].Add(subDomain);
            }
        }

        /// <summary>
        /// Removes a Domain from this Slot at a specified Address.  The Address must be for an IO.
        /// </summary>
        /// <param name="address">The Address.</param>
        /// <returns>true if the Domain was removed, false otherwise</returns>
        public bool Remove(Address address)
        {
            lock (children)
            {
                // Only an IO-level address removes a direct child; deeper addresses are delegated,
                // and a missing Io gives false.
                return (address.IsIO
                            ? children.Remove(address.IOIndex)
                            : children.ContainsKey(address.IOIndex) && children[address.IOIndex].Remove(address));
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
            var i = domainName.IOIndex;
            // An empty IO field in the name cannot match any Io, so the lookup falls through to
            // FullyMasked.
            if (i != string.Empty)
            {
                lock(children)
                {
                    // Names are not required to be unique, so the first Io in insertion order that
                    // passes the style filter wins.
                    var io = children.Values.Where(io1 => (io1.Name == i));
                    if (ioStyle != NetworkTypes.RoutingAssignerArgs.IoStyle.Both)
                    {
                        io = io.Where(io1 => io1.IOStyle == ioStyle);
                    }

                    Io first = io.FirstOrDefault();
                    if (first != null)
                    {
                        return domainName.IsIO ? first.Address : first.Resolve(domainName, ioStyle);
                    }
                }
            }
            return Address.FullyMasked;
        }
        #endregion

        public DomainName Lookup(Address address, List<string> fields)
        {
            // ushort.MaxValue in IOIndex marks an address with no IO component, so it cannot name
            // an Io child.
            if (address.IOIndex != ushort.MaxValue)
            {
                lock (children)
                {
                    Io io;
                    if (children.TryGetValue(address.IOIndex, out io))
                    {
                        // The Io's name is appended to the path fields gathered by the parents, so
                        // fields is built from the outermost domain inward.
                        fields.Add(io.Name);
                        return address.IsIO ? new DomainName(fields) : io.Lookup(address, fields);
                    }
                }
            }
            return DomainName.Blank;
        }

        protected override void HandleNetStatusChanged()
        {
            base.HandleNetStatusChanged();
            // SubDomains is read outside the lock, and each Io is given this slot's new status.
            foreach (Domain io in SubDomains)
            {
                io.NetStatus = NetStatus;
            }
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

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // IOItems makes a copy under the lock; the warning only reports children that
                    // remain, it does not dispose them.
                    var items = IOItems;
                    if (items != null && items.Count > 0)
                    {
                        TraceSource.TraceEvent(TraceEventType.Warning, 0, "Slot being disposed but still has sub domains");
                    }
                }
            }
            finally
            {
                // Runs in finally so the base cleanup happens even when the check or the logging
                // throws.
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
            return new Slot(this);
        }
        #endregion
    }
}
