/*
 * Implements IManagesDomains but leaves only three things to subclasses: domain lookup, changing
 * an index within a group, and the six events. Every other member throws NotSupportedException, so
 * code holding this type can read domains but cannot register, deregister, resolve names, regroup
 * or list sub-domains through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal abstract class NetworkDictionary : IManagesDomains
    {
        public abstract Domain GetDomain(Address address);
        /// <summary>
        /// This is abstract, unlike AssignToGroup below, which always throws, so a subclass decides
        /// whether index changes are supported.
        /// </summary>
        public abstract bool ChangeIndexInGroup(Address address, Index indexInGroup);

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
        /// Reading this throws, so code with only this manager cannot reach StartRedirection or
        /// StopRedirection.
        /// </summary>
        public IRedirectsDomains Redirector
        {
            get { throw new NotSupportedException(); }
        }

        public IRegistersAffinities AffinityRegistry
        {
            get { throw new NotSupportedException(); }
        }

        public Domain[] GetSubDomains(Address address, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle, Signals signals)
        {
            throw new NotSupportedException();
        }

        public Domain[] GetNestedDomains(Address address, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle, Signals signals)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both Resolve overloads throw, unlike ConditionScope.Resolve, which returns
        /// Address.FullyMasked instead.
        /// </summary>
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

        public bool AssignToGroup(Address address, GroupingID newGroupingId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The events stay abstract so each subclass supplies its own subscription storage, and
        /// nothing here raises them.
        /// </summary>
        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainRegistered;

        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainUnregistered;

        public abstract event EventHandler<RegistrationEventArgs<Address>> DomainToBeDeregistered;

        public abstract event EventHandler<NameChangedEventArgs<Address>> DomainNameChanged;

        public abstract event EventHandler<NetworkStatusEventArgs<Address>> DomainNetworkStatusChanged;

        public abstract event EventHandler<LayersEventArgs<Address>> DomainLayersChanged;
    }
}
