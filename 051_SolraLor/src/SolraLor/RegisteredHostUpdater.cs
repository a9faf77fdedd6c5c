/*
 * Applies one resolved snapshotted host to its registered host in a fixed order: name, aliases,
 * group, then domains. The constructor checks its preconditions before storing anything. Each step
 * reads the snapshot's Host and writes to the registered host, its ID or its address. The helper
 * objects used for the name and domain steps are created per call and disposed straight after use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Groups;
using Snapshotting = PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
  internal sealed class RegisteredHostUpdater: DisposableObject
  {
    private Snapshotting.SnapshottedHost snapshottedHost;
    private Address registeredAddress;
    private PRIRORA.SolraLor.NetTable netTable;
    private DomainsManager domainsManager;

    public RegisteredHostUpdater (
      Snapshotting.SnapshottedHost snapshottedHost,
      PRIRORA.SolraLor.NetTable netTable,
      DomainsManager domainsManager)
    {
      if (snapshottedHost.Host == null)
        throw new ArgumentException (
          "Host provided by snapshotted host is null",
          "snapshottedHost");

      // Both checks run before any field is set, so a rejected host leaves no partly built
      // instance.
      if (!snapshottedHost.IsResolved)
        throw new ArgumentException (
          "Host ID has not been resolved",
          "snapshottedHost");

      this.snapshottedHost = snapshottedHost;
      registeredAddress = this.snapshottedHost
        .RegisteredHost.Address;
      this.netTable = netTable;
      this.domainsManager = domainsManager;
    }

    internal static readonly TraceSource
      trace =
        NetManager.queryHeader;

    private Host SnapshotHost
    {
      get
      {
        return snapshottedHost.Host;
      }
    }

    public void Update ()
    {
      using (HostNameUpdater hostNameUpdater =
        new HostNameUpdater (
          snapshottedHost: snapshottedHost,
          netTable: netTable))
        hostNameUpdater.UpdateName ();

      UpdateAliases ();
      UpdateGroup ();

      using (ReferenceTokenActivityQueue domainsUpdater =
        new ReferenceTokenActivityQueue (
          snapshottedHost,
          domainsManager))
        domainsUpdater.UncheckMemoryAndFindStore ();
    }

    private void UpdateAliases ()
    {
      // Builds the complete alias list to pass on. For example, snapshot aliases [a, b] become [a,
      // b, DeviceID] when IsNewAlias is set and stay [a, b] when it is not.
      List<Alias> aliases =
        SnapshotHost.Aliases.DeepClones ()
                               .ToList ();

      if (snapshottedHost.IsNewAlias)
        aliases.Add (new Alias (SnapshotHost.DeviceID));

      netTable.SetHostAliases (
        snapshottedHost.RegisteredHostId, aliases.ToArray ());
    }

    private void UpdateGroup ()
    {
      GroupingID groupID = SnapshotHost.GroupingID;
      // A null grouping ID skips AssignToGroup, so the registered host's group is left as it is.
      if (groupID == null)
        return;

      domainsManager.AssignToGroup (
        this.registeredAddress, groupID);
    }

    protected override void Dispose (bool canDisposeManagedResources)
    {
      try
      {
        if (!canDisposeManagedResources)
          return;

        // Fields are nulled only on managed disposal, and base.Dispose still runs in the finally
        // block.
        this.domainsManager = null;
        this.netTable = null;
        this.snapshottedHost = null;
      }
      finally
      {
        base.Dispose (canDisposeManagedResources);
      }
    }
  }
}
