using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using PRIRORA.NetworkTypes.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    using IODevice;

    /// <summary>
    /// Identity is the address string alone: Equals and GetHashCode ignore every other field, so
    /// two domains with the same address match in lists and sets.
    /// </summary>
    [DataContract]
    public class RoutingDomain : IDeepCloneable, IEnumerable<RoutingDomain>
    {
        private List<RoutingDomain> m_nested;

        public RoutingDomain()
        {
        }

        // serialized
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string AddressString { get; set; }
        [DataMember]
        public IoStyle IoStyle { get; set; }
        [DataMember]
        public bool IsOnline { get; set; }
        [DataMember]
        public bool SubjectIsRoutable { get; set; }
        [DataMember]
        public bool SubjectIsRouted { get; set; }
        [DataMember]
        public bool AnyIsRouted { get; set; }

        [DataMember]
        public List<RoutingDomain> Nested
        {
            get { return m_nested; }
            set
            {
                // Rejects a list that holds this domain at any depth, which would make Contains,
                // Collapse and UpdateFrom recurse without end.
                if (value != null &&
                    value.Any(item => ReferenceEquals(item, this) || item.Contains(this)))
                    throw new ArgumentException("Circular reference detected", "value");

                m_nested = value;
            }
        }

        [DataMember]
        public Arrangement Arrangement { get; set; }
        [DataMember]
        public bool IsCollapsible { get; set; }

        public bool IsHost()
        {
            // A host address has no dot; a nested domain's address carries its enclosing host or
            // domains before a dot. Throws if AddressString is null.
            return !AddressString.Contains(".");
        }

        public bool HasAnyNested
        {
            get
            {
                var nested = Nested;
                return nested != null && nested.Count > 0;
            }
        }

        /// <summary>
        /// Searches the whole subtree depth-first, with matching by address through Equals.
        /// </summary>
        public bool Contains(RoutingDomain routingDomain)
        {
            var nested = Nested;
            return nested != null
                && (nested.Contains(routingDomain) ||
                    nested.Any(n => n.Contains(routingDomain)));
        }

        /// <summary>
        /// Address, IoStyle and Arrangement are not copied, so the target keeps its identity and
        /// layout.
        /// </summary>
        public void UpdateFrom(RoutingDomain other)
        {
            DisplayName = other.DisplayName;
            IsOnline = other.IsOnline;
            SubjectIsRoutable = other.SubjectIsRoutable;
            SubjectIsRouted = other.SubjectIsRouted;
            AnyIsRouted = other.AnyIsRouted;
            IsCollapsible = other.IsCollapsible;

            UpdateNested(other.Nested);
        }

        /// <remarks>
        /// Duplicates partly Routing.Subject.ComponentId.RemoveOrphans and AddAdoptees, but 
        /// this class can't be a subclass of Subject in the Routing namespace because it's too deep.
        /// </remarks>
        void UpdateNested(IEnumerable<RoutingDomain> routingDomains)
        {
            // Create persistent list
            var nested = Nested ?? (Nested = new List<RoutingDomain>());

            // Create transient list
            var newNested = (routingDomains ?? Enumerable.Empty<RoutingDomain>()).ToArray();

            // Retain only transient items i.e. remove orphans
            nested.RemoveOrphans(newNested);

            // Add persistent items which were not already present in transient domain, by
            // removing any such items from our persistent list
            var adoptees = nested.AddAdoptees(newNested);

            // Compute which transient items we didn't adopt, so we can update them
            var unadoptedTransients = nested.Except(adoptees).ToArray();

            // Each remaining item is refreshed from the incoming domain with the same address; if
            // none matches, UpdateFrom receives null and throws.
            foreach (var persistent in unadoptedTransients)
            {
                var transient = newNested.FirstOrDefault(rd => rd.AddressString.Equals(persistent.AddressString));
                persistent.UpdateFrom(transient);
            }
        }

        public void ResetRoutability()
        {
            AnyIsRouted = false;
            SubjectIsRouted = false;
            SubjectIsRoutable = false;
        }

        /// <summary>
        /// Yields the domain, then keeps descending while there is exactly one nested child marked
        /// collapsible; a child with siblings stops the walk.
        /// </summary>
        public static IEnumerable<RoutingDomain> Collapse(RoutingDomain routingDomain)
        {
            yield return routingDomain;
            var nested = routingDomain.Nested;
            if (nested != null && nested.Count == 1 && nested[0].IsCollapsible)
            {
                foreach (var rd in Collapse(nested[0])) yield return rd;
            }
        }

        #region ICloneable

        /// <remarks>Override Equals etc when this is necessary</remarks>
        public object DeepClone()
        {
            // This will cause a bitwise copy of everything; doing it first means that
            // all scalar assignments in more derived classes are now redundant
            var clone = (RoutingDomain)MemberwiseClone();

            // MemberwiseClone shares the nested list, so it is replaced with deep copies to keep
            // the clone's subtree independent.
            var list = Nested;
            if (list != null)
                clone.Nested = list.DeepClones().ToList();

            return clone;
        }

        #endregion

        public IEnumerator<RoutingDomain> GetEnumerator()
        {
            // Enumerates direct children only, and an unset list acts as empty rather than
            // throwing.
            var nested = m_nested;
            return (null != nested ? nested.GetEnumerator() : Enumerable.Empty<RoutingDomain>().GetEnumerator());
        }

        public override string ToString()
        {
            var address = AddressString;
            var nested = Nested;
            return string.Format("{0} at {1} [nested: {2}]", DisplayName, address ?? "{no address}", nested != null ? nested.Count : 0);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null) || obj.GetType() != GetType())
                return false;

            // The string address globally identifies a RoutingDomain, because the address of a nested domain includes any
            // enclosing host or domains. The other fields are and should be ignored or we won't be able to locate
            // target items using this function.
            return ReferenceEquals(obj, this) ||
                   ((RoutingDomain)obj).AddressString == AddressString;
        }

        /// <summary>
        /// Must stay consistent with Equals; a null address hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            // The string address globally identifies a RoutingDomain, because the address of a nested domain includes any
            // enclosing host or domains. The other fields are and should be ignored or we won't be able to locate
            // target items using this function.
            return AddressString?.GetHashCode() ?? 0;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
