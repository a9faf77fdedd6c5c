using System.Collections.Generic;

using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor {
  /// <summary>
  /// Base class that has an array of subdomains.
  /// </summary>
  internal abstract class AssemblyList : IHasSubDomains, IGetsDomains {
    /// <summary>
    /// Enumerate the subdomains.
    /// </summary>
    public IEnumerable<Domain> SubDomains {
      // The base always yields nothing, so any subdomain list must come from an override; callers
      // get an empty sequence, never null.
      get {
        // An empty iterator keeps foreach over SubDomains working without a backing array.
        yield break;
      }
    }

    /// <summary>
    /// Get a domain from an address.
    /// </summary>
    /// <param name='address'>
    /// The domain's address.
    /// </param>
    /// <returns>
    /// The domain if found; otherwise, null.
    /// </returns>
    public abstract Domain Get(Address address);

    /// <summary>
    /// How the subdomains are arranged.
    /// </summary>
    public abstract NetworkTypes.IODevice.Arrangement ArrangementOfSubDomains { get; }

    /// <summary>
    /// Resolve a domain name into an address.
    /// </summary>
    /// <remarks>
    /// The first subdomain that resolves the domain name is returned.
    /// </remarks>
    /// <param name='domainName'>
    /// Domain name.
    /// </param>
    /// <param name='ioStyle'>
    /// IO style.
    /// </param>
    public abstract Address Resolve(DomainName domainName, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = default(NetworkTypes.RoutingAssignerArgs.IoStyle));

    /// <summary>
    /// Lookup up an address and get its domain name.
    /// </summary>
    public abstract DomainName Lookup(Address address, List<string> fields);
  }
}
