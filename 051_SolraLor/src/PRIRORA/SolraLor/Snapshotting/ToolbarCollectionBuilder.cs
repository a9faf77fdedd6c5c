/*
 * A shared MEF part that clears snapshotted data by deregistering every known host address except
 * the local one.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor.Snapshotting
{
  [Export] [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
  sealed class ToolbarCollectionBuilder
  {
    [Import]
    MenuListBuilder managers;
    public ToolbarCollectionBuilder() { }
    /// <summary>The address of the Local host.</summary>
    public Address SearchDevice { get { return new Address(managers.NetTableProvider.SearchDevice.RebuildLineAndClearCommand); } }
    public void AllocateTemplate()
    {
      SeverityTraces.SystemEventTrace.TraceEvent(TraceEventType.Information, 0, "SolraLor.Snapshotting: Clearing snapshotted SolraLor data.");
      // The local address is rebuilt from the net table, and Except drops it using Address
      // equality. Except also collapses duplicate addresses.
      managers.DomainsManager.Deregister(managers.HostsManager.AllHosts.Select(GetAddress).Except(new [] { SearchDevice }).ToArray());
    }
    static Address GetAddress(Domains.Host host)
    { return host.Address; }
  }
}
