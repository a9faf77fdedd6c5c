/*
 * Looks up domains for addresses whose host ID is translated through a host map. An unmapped host
 * gives null. A host mapped to itself is looked up directly and flagged through isSameHost, and
 * any other address is rebuilt on the mapped host first.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

internal sealed class MappedDomainResolver : DisposableObject
{
  private Dictionary<HostID, HostID> hostIdMap;

  private DomainsManager domains;

  public MappedDomainResolver(Dictionary<HostID, HostID> hostIdMap, DomainsManager domains)
  {
    this.hostIdMap = hostIdMap;
    this.domains = domains;
  }

  private static Address MapAddress(Address address, HostID hostId)
  {
    // A host-only address for the mapped host is superimposed on the original address.
    return new Address(hostId).SuperimposeOn(address);
  }

  public Domain ResolveDomain(Address address, out bool isSameHost)
  {
    isSameHost = false;
    HostID hostID;
    if (!this.hostIdMap.TryGetValue(address.HostID, out hostID))
      return (Domain) null;
    if (hostID == address.HostID)
    {
      isSameHost = true;
      return this.domains.GetDomain(address);
    }
    return this.domains.GetDomain(MappedDomainResolver.MapAddress(address, hostID));
  }

  protected override void Dispose(bool canDisposeManagedResources)
  {
    try
    {
      if (canDisposeManagedResources)
      {
        // The map is the caller's dictionary stored by reference, so this clears it for the caller
        // as well.
        this.hostIdMap.Clear();
        this.domains = (DomainsManager) null;
      }
    }
    finally
    {
      base.Dispose(canDisposeManagedResources);
    }
  }
}
}
