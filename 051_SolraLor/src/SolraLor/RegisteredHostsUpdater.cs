/*
 * Restores registered hosts from a set of snapshotted hosts, one at a time in enumeration order. A
 * host whose ID equals the net table's local ID is handled separately: only the sub-domains
 * nominated by a local-host specifier are registered for it. Any other host is updated through
 * RegisteredHostUpdater, but only if its classification equals the snapshot's. The net table,
 * specifier and domains manager are read once into static fields and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
  internal static class RegisteredHostsUpdater
  {
    internal static readonly SeverityTraceSource trace =
      new SeverityTraceSource (
        "SolraLor.Snapshotting.RegisteredHostsUpdater");

    /// <summary>
    /// Captured at type initialization, so every update uses the net table that was current at that
    /// moment.
    /// </summary>
    private static readonly NetTable netTable =
      CoreComponentsImporter.NetTableProvider.NetTable;

    private static readonly ISpecifiesSnapshotLoadOfLocalHost
      localHostSpecifier =
        SnapshotLoadOfLocalHostSpecifier.Instance;

    private static readonly DomainsManager domainsManager =
      CoreComponentsImporter.DomainsManager;

    public static void Update (
      IEnumerable<SnapshottedHost> snapshottedHosts)
    {
      foreach (SnapshottedHost snapshottedHost in snapshottedHosts)
        UpdateHost (snapshottedHost);
    }

    private static void UpdateHost (
      SnapshottedHost snapshottedHost)
    {
      Host host = snapshottedHost.RegisteredHost;
      // The local-host branch returns before the classification check, so the local host is never
      // passed to RegisteredHostUpdater.
      if (IsLocalHost (host.Address.HostID))
      {
        UpdateLocalHost (snapshottedHost);
        return;
      }

      // A mismatch skips only this host, and the loop in Update carries on with the rest.
      if (!ClassificationsMatch (host, snapshottedHost))
        return;

      using (RegisteredHostUpdater hostUpdater = new RegisteredHostUpdater (
        snapshottedHost: snapshottedHost,
        netTable: netTable,
        domainsManager: domainsManager))
        hostUpdater.Update ();

      ((TraceSource) trace).TraceEvent (TraceEventType.Information, 0,
        "Updated registered host with host \"{0}\" recovered " +
        "from snapshot.",
        snapshottedHost.Host);
    }

    private static void UpdateLocalHost (
      SnapshottedHost snapshottedHost)
    {
      Host localHost = snapshottedHost.Host;

      // With no specifier, nothing at all is restored for the local host.
      if (localHostSpecifier == null)
      {
        ((TraceSource) trace).TraceEvent (
          TraceEventType.Information, 0,
          "UpdateLocalHost({0}): Not restoring any snapshot data " +
          "for local host.",
          snapshottedHost);
        return;
      }

      HashSet<PRIRORA.SolraLor.Domains.Domain> domains =
        localHostSpecifier.GetSubDomainsToLoadFromSnapshot (localHost);

      // A null set and an empty set are treated alike, and no domains are registered.
      if (domains == null || domains.Count == 0)
      {
        ((TraceSource) trace).TraceEvent (
          TraceEventType.Information, 0,
          "UpdateLocalHost({0}): Specifier has specified no domains " +
          "to be loaded from snapshot.",
          snapshottedHost);

        return;
      }

      Domain[] domainsToLoad =
        domains.DeepClones ()
               .ToArray ();

      ((TraceSource) trace).TraceEvent (
        TraceEventType.Information, 0,
        "UpdateLocalHost({0}): Specifier has nominated {1} domains " +
        "to be loaded.",
        snapshottedHost, domainsToLoad.Length);

      // The returned list holds the domains that failed to register. They are only traced at
      // information level and are not retried here.
      List<Domain> failedDomains =
        domainsManager.Register (
          domainsToLoad);

      if (failedDomains.Count > 0)
        ((TraceSource) trace).TraceEvent (
          TraceEventType.Information, 0,
          "UpdateLocalHost({0}): Failed to register one or more " +
          "domains:\n{1}",
          snapshottedHost, failedDomains.AsString ());
    }

    private static bool IsLocalHost (HostID hostId)
    {
      return hostId == netTable.LocalId;
    }

    private static bool ClassificationsMatch (
      Host registeredHost,
      SnapshottedHost snapshottedHost)
    {
      Classification registeredClassification =
        registeredHost.Classification;
      Classification snapshotClassification =
        snapshottedHost.Host.Classification;

      // Equality is the only test; a mismatch is logged as an error and returns false.
      if (registeredClassification.Equals (
        snapshotClassification))
        return true;

      ((TraceSource) trace).TraceEvent (
        TraceEventType.Error, 0,
        "Classification \"{0}\" of snapshotted host does not " +
        "match registered \"{1}\", so aborting update.",
        snapshotClassification, registeredClassification);

      return false;
    }
  }
}
