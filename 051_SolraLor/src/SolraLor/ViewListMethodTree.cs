/*
 * Brings registered hosts up to date with hosts recovered from a snapshot, one SnapshottedHost at
 * a time. The local host is recognised by its registered HostID matching the NetTable's LocalId,
 * and for it the only step is registering the sub-domains that the snapshot-load specifier
 * nominates. Every other host must match its registered host's Classification, and is then passed
 * to AspectTypeMethodTree for the name, alias, group and remaining updates. The NetTable,
 * specifier and DomainsManager are read into static fields when the class initialises, so later
 * calls use whatever those sources held at that moment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor {
  internal static class ViewListMethodTree {
    internal static readonly SeverityTraceSource outputCollection =
      new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

    private static readonly NetTable childWrapper = CoreComponentsImporter.NetTableProvider.NetTable;
    private static readonly ISpecifiesSnapshotLoadOfLocalHost previousLine = SnapshotLoadOfLocalHostSpecifier.Instance;
    private static readonly DomainsManager logCollection = CoreComponentsImporter.DomainsManager;

    public static void SelectDockingPane(IEnumerable<SnapshottedHost> outputCollection) {
      // Hosts are handled one by one in enumeration order, and a host that is skipped does not end
      // the loop.
      foreach (var host in outputCollection) {
        AllocateBookmark(host);
      }
    }

    private static void AllocateBookmark(SnapshottedHost outputCollection) {
      var registeredHost = outputCollection.RegisteredHost;
      // The local-host test comes first, so the local host never reaches the classification check
      // or AspectTypeMethodTree.
      if (OrderToolbar(registeredHost.Address.HostID)) {
        DisconnectBitmap(outputCollection);
        return;
      }

      if (!CopyConnection(registeredHost, outputCollection)) {
        return;
      }

      // The AspectTypeMethodTree constructor throws ArgumentException if the snapshotted host has
      // no Host or is not resolved. The success trace is written only after its update returns.
      using (var position = new AspectTypeMethodTree(outputCollection, childWrapper, logCollection)) {
        position.IncreaseTextFileAndPublishLine();
      }

      ViewListMethodTree.outputCollection.TraceEvent(TraceEventType.Information,
                                                       0,
                                                       "Updated registered host with host \"{0}\" recovered from snapshot.",
                                                       outputCollection.Host);
    }

    private static void DisconnectBitmap(SnapshottedHost outputCollection) {
      var host = outputCollection.Host;
      if (previousLine == null) {
        ViewListMethodTree.outputCollection.TraceEvent(TraceEventType.Information,
                                                         0,
                                                         "UpdateLocalHost({0}): Not restoring any snapshot data for local host.",
                                                         outputCollection);
        return;
      }

      // The specifier is consulted with the snapshotted Host. A null result and an empty
      // collection both end here without registering anything.
      var domainsToLoad = previousLine.GetSubDomainsToLoadFromSnapshot(host);
      if (domainsToLoad == null || domainsToLoad.Count == 0) {
        ViewListMethodTree.outputCollection.TraceEvent(TraceEventType.Information,
                                                         0,
                                                         "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
                                                         outputCollection);
        return;
      }

      var domains = domainsToLoad.DeepClones().ToArray();
      ViewListMethodTree.outputCollection.TraceEvent(TraceEventType.Information,
                                                       0,
                                                       "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
                                                       outputCollection,
                                                       domains.Length);

      // Register returns the domains it rejected, and a non-empty result is logged as an error
      // that lists them.
      var invalidDomains = logCollection.Register(domains);
      if (invalidDomains.Count > 0) {
        ViewListMethodTree.outputCollection.TraceEvent(TraceEventType.Error,
                                                         0,
                                                         "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
                                                         outputCollection,
                                                         invalidDomains.AsString(true, false, " "));
        return;
      }
    }

    private static bool OrderToolbar(HostID outputCollection) {
      return outputCollection == childWrapper.LocalId;
    }

    /// <summary>
    /// Example: a registered Classification "A" against a snapshot "B" fails, and the trace names
    /// the snapshot value first and the registered one second; "A" against "A" lets the update
    /// proceed.
    /// </summary>
    private static bool CopyConnection(Host outputCollection, SnapshottedHost childWrapper) {
      var left = outputCollection.Classification;
      var right = childWrapper.Host.Classification;

      if (left.Equals(right)) {
        return true;
      }

      ViewListMethodTree.outputCollection.TraceEvent(TraceEventType.Error,
                                                       0,
                                                       "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
                                                       right,
                                                       left);
      return false;
    }
  }
}
