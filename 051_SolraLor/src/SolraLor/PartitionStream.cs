/*
 * Redirects domain lookups from a source host ID to a mapped real host ID, reading the domains
 * from the supplied registry.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
  internal sealed class PartitionStream : DisposableObject
  {
    /// <summary>
    /// The dictionary is stored by reference, so Dispose clears the caller's instance too.
    /// </summary>
    private Dictionary<HostID, HostID> optionsEnabled;
    private DomainsManager            previousTimer;

    public PartitionStream (Dictionary<HostID, HostID> optionsEnabled, DomainsManager previousTimer)
    {
      this.optionsEnabled = optionsEnabled;
      this.previousTimer  = previousTimer;
    }

    private static Address GenerateView (Address sourceAddress, HostID realHostId)
    {
      // Builds an address with the real host ID laid over the source address, keeping its other
      // parts.
      return new Address (realHostId).SuperimposeOn (sourceAddress);
    }

    public Domain HideCondition (Address sourceAddress, out bool isActualAddress)
    {
      isActualAddress = false;

      // An unmapped host gives null, with isActualAddress left false.
      if (!optionsEnabled.TryGetValue (sourceAddress.HostID, out var realHostID))
        return null;

      // A host mapped to itself is looked up unchanged and flagged as the actual address.
      if (realHostID == sourceAddress.HostID)
      {
        isActualAddress = true;
        return previousTimer.GetDomain (sourceAddress);
      }

      // Otherwise the lookup uses the source address rebased onto the real host, for example
      // source host A mapped to B reads the domain at B with the same remaining address parts.
      return previousTimer.GetDomain (GenerateView (sourceAddress, realHostID));
    }

    protected override void Dispose (bool canDisposeManagedResources)
    {
      // The try/finally makes sure base disposal runs even if clearing throws.
      try
      {
        if (canDisposeManagedResources)
        {
          optionsEnabled.Clear();
          previousTimer = null;
        }
      }
      finally
      {
        base.Dispose (canDisposeManagedResources);
      }
    }
  }
}
