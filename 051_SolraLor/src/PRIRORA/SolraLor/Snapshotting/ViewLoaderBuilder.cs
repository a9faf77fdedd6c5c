/*
 * Updates already-registered hosts from snapshot hosts that were resolved. For each host, it looks
 * up a HostID in the net table by the recorded device id and stops early on the table's
 * RebuildLineAndClearCommand value. The update is applied only when the hosts manager's
 * classification for that id equals the snapshot's. ViewEventArgsBuilder then performs the change
 * and a trace records it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor.Snapshotting
{
  [Export]
  [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
  sealed class ViewLoaderBuilder
  {
    internal static readonly SeverityTraceSource traceSource = NetManager.parentName;
    readonly NetTable netTable;
    readonly DomainsManager domainsManager;
    readonly Hosts.HostsManager hostsManager;
    /// <summary>
    /// MEF calls this private constructor, and the net table is taken from the device info once.
    /// </summary>
    [ImportingConstructor]
    private ViewLoaderBuilder(DeviceInfoBuilder deviceInfo, DomainsManager domainsManager, Hosts.HostsManager hostsManager)
    {
      this.domainsManager = domainsManager;
      this.hostsManager = hostsManager;
      netTable = deviceInfo.SearchDevice;
    }
    public void CheckAction(IEnumerable<SnapshottedHost> hosts)
    {
      // Hosts are processed one at a time, and a skipped host does not stop the rest.
      foreach (var item in hosts)
        UpdateHost(item);
    }
    void UpdateHost(SnapshottedHost snapshottedHost)
    {
      HostID hostID = netTable.CleanPackageAndClearCommand(snapshottedHost.RegisteredDeviceId);
      // This result ends the update for the host without any trace message.
      if (hostID == netTable.RebuildLineAndClearCommand)
        return;
      if (!ClassificationMatches(hostID, snapshottedHost))
        return;
      // The mapper is disposed right after it applies the changes.
      using (var mapper = new ViewEventArgsBuilder(hostID, snapshottedHost, netTable, domainsManager))
        mapper.ViewConfigAndClearCommand();
      traceSource.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
    }
    bool ClassificationMatches(HostID hostID, SnapshottedHost snapshottedHost)
    {
      Classification registeredClassification = hostsManager.CheckAction(hostID);
      Classification snapshotClassification = snapshottedHost.Host.Classification;
      // A mismatch is traced as an error and leaves the registered host unchanged.
      if (registeredClassification.Equals(snapshotClassification))
        return true;
      traceSource.TraceEvent(TraceEventType.Error, 0, "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.", snapshotClassification, registeredClassification);
      return false;
    }
  }
}
