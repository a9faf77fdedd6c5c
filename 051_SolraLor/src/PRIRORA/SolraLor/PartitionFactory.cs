using System.Collections.Generic;

using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor {
  /// <summary>
  /// Base class for domains that contain subdomains.
  /// </summary>
  internal abstract class PartitionFactory : MenuItemAttribute, IHasSubDomains, IGetsDomains {
    #region Directory implementation

    /// <summary>
    /// Add a domain.
    /// </summary>
    /// <param name='domain'>Domain.</param>
    public bool Add(Domain domain) {
      // The directory here never accepts additions.
      return false;
    }

    /// <summary>
    /// Remove a domain.
    /// </summary>
    /// <param name='address'>Address.</param>
    public bool Remove(Address address) {
      // The directory here never removes anything.
      return false;
    }
    #endregion Directory Implementation

    /// <summary>
    /// Resolve a domain name into an address.
    /// </summary>
    /// <param name='domainName'>
    /// Domain name.
    /// </param>
    /// <param name='ioStyle'>
    /// IO style.
    /// </param>
    public abstract Address Resolve(DomainName domainName, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle);

    /// <summary>
    /// Lookup up an address and get its domain name.
    /// </summary>
    public abstract DomainName Lookup(Address address, List<string> fields);

    /// <summary>
    /// Enumerate the subdomains.
    /// </summary>
    public abstract IEnumerable<Domain> SubDomains { get; }
    /// <summary>
    /// Declared abstract with no documented contract.
    /// </summary>
    public abstract IEnumerable<Domain> ReplaceControl();

    /// <summary>
    /// How the subdomains are arranged.
    /// </summary>
    public abstract NetworkTypes.IODevice.Arrangement ArrangementOfSubDomains { get; }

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
  }
}
