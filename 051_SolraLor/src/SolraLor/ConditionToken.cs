/*
 * A read-only base for IManagesDomains. Subclasses supply only GetDomain, ChangeIndexInGroup and
 * the six events. Every other member throws NotSupportedException, including the Redirector and
 * AffinityRegistry getters and the resolving, lookup and enumeration methods. A caller holding one
 * of these instances through the interface therefore gets an exception, not an empty result, for
 * anything beyond a single-domain lookup or an index change.
 */
namespace SolraLor
{
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;

    using System;
    using System.Collections.Generic;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Groups;

    /// <summary>
    /// Basic read-only implementation of <see cref="IManagesDomains"/>
    /// </summary>
    internal abstract class ConditionToken : IManagesDomains
    {
        public abstract Domain GetDomain(Address address);

        /// <summary>
        /// Registration is refused outright, so a subclass never sees its domain set change through
        /// this interface.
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

        /// <summary>
        /// The getter throws on every access. Code that reaches for redirection through this
        /// interface must not assume a redirector exists.
        /// </summary>
        public IRedirectsDomains Redirector { get { throw new NotSupportedException(); } }

        public IRegistersAffinities AffinityRegistry { get { throw new NotSupportedException(); } }

        public Domain[] GetSubDomains(Address address, IoStyle ioStyle, Signals signals)
        {
            throw new NotSupportedException();
        }

        public Domain[] GetNestedDomains(Address address, IoStyle ioStyle, Signals signals)
        {
            throw new NotSupportedException();
        }

        public Address Resolve(DomainName domainName)
        {
            throw new NotSupportedException();
        }

        public Address Resolve(string arbitraryString, Address context)
        {
            throw new NotSupportedException();
        }

        public DomainName Lookup(Address address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Left abstract, so it is the only change to an existing domain that a subclass must
        /// decide to support or refuse.
        /// </summary>
        public abstract bool ChangeIndexInGroup(Address address, Index indexInGroup);

        public bool AssignToGroup(Address address, GroupingID newGroupingId)
        {
            throw new NotSupportedException();
        }

        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainRegistered;

        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainUnregistered;

        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainToBeDeregistered;

        public abstract event EventHandler<NameChangedEventArgs<Address>> DomainNameChanged;

        public abstract event EventHandler<NetworkStatusEventArgs<Address>> DomainNetworkStatusChanged;

        public abstract event EventHandler<LayersEventArgs<Address>> DomainLayersChanged;
    }
}
