using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    /// <summary>
    /// Base for domain managers that leave registration and lookup unsupported and let derived classes supply domains and change events.
    /// </summary>
    internal abstract class OutlineQueue : IManagesDomains
    {
        /// <summary>
        /// Sub-domain queries are not served here, so any caller walking the domain tree through
        /// this base gets NotSupportedException rather than an empty array.
        /// </summary>
        public Domain[] GetSubDomains(Address address, IoStyle ioStyle, Signals signals)
        {
            throw new NotSupportedException();
        }

        public Domain[] GetNestedDomains(Address address, IoStyle ioStyle, Signals signals)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Name-to-address resolution is unsupported; only GetDomain, which derived classes
        /// implement, can locate a domain.
        /// </summary>
        public Address Resolve(DomainName domainName)
        {
            throw new NotSupportedException();
        }

        public Address Resolve(string arbitraryString, Address context)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Address-to-name lookup throws as well, so callers cannot map an address back to a
        /// DomainName through this base.
        /// </summary>
        public DomainName Lookup(Address address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reading this property throws, so even a null check on it fails.
        /// </summary>
        public IRegistersAffinities AffinityRegistry
        {
            get { throw new NotSupportedException(); }
        }

        public bool AssignToGroup(Address address, GroupingID newGroupingId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Registration and deregistration always throw; the registration events must be raised by
        /// derived classes from their own bookkeeping.
        /// </summary>
        public List<Domain> Register(params Domain[] domains)
        {
            throw new NotSupportedException();
        }

        public List<Domain> Deregister(params Address[] addresses)
        {
            throw new NotSupportedException();
        }

        public Domain[] DeregisterNestedDomains(Address address)
        {
            throw new NotSupportedException();
        }

        public IRedirectsDomains Redirector
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The only required lookup; derived classes decide what an unknown address returns.
        /// </summary>
        public abstract Domain GetDomain(Address address);

        /// <summary>
        /// Reordering within a group is left to derived classes even though assigning to a group
        /// throws.
        /// </summary>
        public abstract bool ChangeIndexInGroup(Address address, Index indexInGroup);

        #region IManageDomains Events

        /// <summary>
        /// Occurs when a domain is registered.
        /// </summary>
        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainRegistered;

        /// <summary>
        /// Occurs when a domain is unregistered.
        /// </summary>
        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainUnregistered;

        /// <summary>
        /// Occurs just before a domain is deregistered.
        /// </summary>
        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainToBeDeregistered;

        /// <summary>
        /// Occurs after a domain has changed name.
        /// </summary>
        public abstract event EventHandler<NameChangedEventArgs<Address>> DomainNameChanged;

        /// <summary>
        /// Occurs when a domain is connected or disconnected.
        /// </summary>
        public abstract event EventHandler<NetworkStatusEventArgs<Address>> DomainNetworkStatusChanged;

        /// <summary>
        /// Occurs when a domain has switched layers.
        /// </summary>
        public abstract event EventHandler<LayersEventArgs<Address>> DomainLayersChanged;

        #endregion
    }
}
