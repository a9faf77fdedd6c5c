#region

using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

#endregion

namespace SolraLor
{
    /// <summary>
    /// A base class for <see cref="Domain" /> that
    /// can contain Subdomains.
    /// </summary>
    internal abstract class DockingPaneCollectionGroupAttribute : IHasSubDomains
    {
        /// <summary>
        /// The arrangement of the subdomains.
        /// </summary>
        public abstract IODevice.Arrangement ArrangementOfSubDomains { get; }

        public abstract Domain Get(Address address);
        public abstract Address Resolve(DomainName domainName, IoStyle ioStyle = 0);
        public abstract DomainName Lookup(Address address, List<string> fields);

        /// <summary>
        /// An empty constructor with default implementations.
        /// </summary>
        protected DockingPaneCollectionGroupAttribute()
        {
        }

        /// <summary>
        /// Provides an enumerator for the subdomains.
        /// </summary>
        /// <returns>An <code>IEnumerator&lt;Domain&gt;</code> for the subdomains.</returns>
        public IEnumerable<Domain> SubDomains
        {
            // Always empty; subclasses that have subdomains must hide or bypass this.
            get { yield break; }
        }
    }
}
