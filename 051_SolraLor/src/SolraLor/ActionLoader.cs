using System;
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IOElems;

namespace SolraLor
{
    /// <summary>
    /// Action-oriented interface to the network database.
    /// Methods of this interface throw
    /// <see cref="System.ArgumentNullException"/> when parameters are <c>null</c>
    /// unexpectedly, <see cref="System.ArgumentException"/> when parameters or
    /// their fields contain illegal values (e.g. empty strings).<para/>
    /// Methods with <c>Domain</c> as parameter type throw
    /// <see cref="System.ArgumentException"/> when field <c>Name</c> or <c>Address</c>
    /// equals <c>null</c> with respect to the method behaviour.
    /// </summary>
    internal interface ActionLoader
    {
        /// <summary>
        /// References to the newest version of object to perform updates.
        /// </summary>
        Domain UpdateReference { get; }

        /// <summary>
        /// List of all subdomains in this directory.
        /// </summary>
        IEnumerable<Domain> SubDomains { get; }

        /// <summary>
        /// List of all subdomains in this and all subdirectories.
        /// </summary>
        IEnumerable<Domain> NestedDomains { get; }

        /// <summary>
        /// Arrangement of actions for second parameter of <code>Lookup</code>.
        /// </summary>
        IODevice.Arrangement Arrangement { get; }

        /// <summary>
        /// Gets domain by address.
        /// </summary>
        /// <param name="address"></param>
        /// <returns>reference to the domain with that address, null if domain is not found</returns>
        Domain Get(Address address);

        /// <summary>
        /// Creates a new domain in this directory.
        /// </summary>
        /// <param name="domain">domain with updated domain name belonging to another domain
        /// in the same directory group of SolraLor</param>
        /// <returns>is new domain in <code>Pool.NestedDomains</code>?</returns>
        bool Add(Domain domain);

        /// <summary>
        /// Removes domain by address.
        /// </summary>
        /// <param name="address"></param>
        /// <returns>is domain removed from <code>Pool.NestedDomains</code>?</returns>
        bool Remove(Address address);

        /// <summary>
        /// Resolves domain by domainName.
        /// </summary>
        /// <returns>domain address</returns>
        Address Resolve(DomainName domainName);

        /// <summary>
        /// Lookups for info of a domain by its address and lists fields.
        /// </summary>
        /// <returns>info according to IODevice.Arrangement</returns>
        DomainName Lookup(Address address, List<string> fields);
    }
}
