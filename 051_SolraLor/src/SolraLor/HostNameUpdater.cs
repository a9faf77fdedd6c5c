/*
 * Copies a host name recovered from a snapshot onto the matching registered host, unless that
 * registered host is the local one. The constructor decides once whether the host is local by
 * comparing its ID with the net table's local ID. UpdateName then either leaves the name alone or
 * overwrites it.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using Snapshotting = PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
  internal sealed class HostNameUpdater: DisposableObject
  {
    private Host registeredHost;
    private bool registeredHostIsLocalHost;

    private readonly string snapshotHostName;

    public HostNameUpdater (
      Snapshotting.SnapshottedHost snapshottedHost,
      PRIRORA.SolraLor.NetTable netTable)
    {
      this.registeredHost = snapshottedHost.RegisteredHost;
      this.snapshotHostName = snapshottedHost.Host.Name;
      // This is fixed at construction, so a later change to the net table's local ID does not
      // affect this instance.
      this.RegisteredHostIsLocalHost =
        this.registeredHost.Address.HostID.Equals (
          netTable.LocalId);
    }

    internal static readonly TraceSource
      trace =
    NetManager.queryHeader;

    private bool RegisteredHostIsLocalHost
    {
      get
      {
        return this.registeredHostIsLocalHost;
      }
      set
      {
        this.registeredHostIsLocalHost = value;
      }
    }

    public void UpdateName ()
    {
      if (this.RegisteredHostIsLocalHost)
      {
        trace.TraceEvent (
          TraceEventType.Information, 0,
          "Not updating name of local host to \"{0}\".",
          this.snapshotHostName);

        return;
      }

      string previousName = this.registeredHost.Name;
      // Equal names return here without a trace event, so only real renames are logged.
      if (previousName == this.snapshotHostName)
        return;

      trace.TraceEvent (
        TraceEventType.Information, 0,
        "Updating name of \"{0}\" to {1}",
        previousName, this.snapshotHostName);

      this.registeredHost.Name =
        this.snapshotHostName;
    }

    protected override void Dispose (bool canDisposeManagedResources)
    {
      try
      {
        if (!canDisposeManagedResources)
          return;

        // Only the host reference is dropped, and base.Dispose in the finally block runs on both
        // disposal paths.
        this.registeredHost = null;
      }
      finally
      {
        base.Dispose (canDisposeManagedResources);
      }
    }
  }
}
