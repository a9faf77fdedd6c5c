/*
 * Applies hosts recovered from a snapshot to the hosts already registered. Each host is routed by
 * whether its registered host's ID equals the local net table's ID. The local host only gets the
 * domains nominated by the load specifier, registered through the domains manager. Any other host
 * is updated through a SnapshottedHostLoader, and only when its classification matches the
 * registered one. The net table, specifier and domains manager are captured in static fields when
 * the type initialises, so those components must exist before first use.
 */
namespace SolraLor;

using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

internal static class RegisteredHostsUpdater
{
    internal static readonly SeverityTraceSource Tracer = new ("SolraLor.Snapshotting.RegisteredHostsUpdater");

    private static readonly NetTable netTable = CoreComponentsImporter.NetTableProvider.NetTable;

    private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostSpecifier = SnapshotLoadOfLocalHostSpecifier.Instance;

    private static readonly DomainsManager domainsManager = CoreComponentsImporter.DomainsManager;

    /// <summary>
    ///   Updates registered hosts that are not the local host with their equivalent <see cref="SnapshottedHost" />,
    ///   if one exists.
    /// </summary>
    /// <param name="snapshottedHosts">Hosts recovered from a snapshot.</param>
    public static void Update(IEnumerable<SnapshottedHost> snapshottedHosts)
    {
        // Hosts are handled one after another. A host skipped for a classification mismatch does
        // not stop the rest, but an exception from any host ends the loop.
        foreach (var snapshottedHost in snapshottedHosts)
        {
            UpdateHost(snapshottedHost);
        }
    }

    private static void UpdateHost(SnapshottedHost snapshottedHost)
    {
        var registeredHost = snapshottedHost.RegisteredHost;
        // The local check uses the registered host's ID, not the snapshotted host's.
        if (IsLocalHost(registeredHost.Address.HostID))
        {
            UpdateLocalHost(snapshottedHost);
        }
        else
        {
            if (!ClassificationsMatch(registeredHost, snapshottedHost))
            {
                return;
            }

            // The loader's constructor throws ArgumentException when the recovered host is null or
            // unresolved, and that exception leaves Update. Disposal drops the loader's references
            // straight after the update.
            using (var loader = new SnapshottedHostLoader(snapshottedHost, netTable, domainsManager))
            {
                loader.UpdateRegisteredHost();
            }

            Tracer.TraceEvent(
                TraceEventType.Information,
                0,
                "Updated registered host with host \"{0}\" recovered from snapshot.",
                snapshottedHost.Host);
        }
    }

    private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
    {
        var host = snapshottedHost.Host;
        // With no specifier, nothing from the snapshot is restored for the local host.
        if (localHostSpecifier == null)
        {
            Tracer.TraceEvent(
                TraceEventType.Information,
                0,
                "UpdateLocalHost({0}): Not restoring any snapshot data for local host.",
                snapshottedHost);
            return;
        }

        var subDomains = localHostSpecifier.GetSubDomainsToLoadFromSnapshot(host);
        // A null or empty nomination is treated the same way: the local host is left untouched.
        if (subDomains == null || subDomains.Count == 0)
        {
            Tracer.TraceEvent(
                TraceEventType.Information,
                0,
                "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
                snapshottedHost);
            return;
        }

        var domains = subDomains.DeepClones().ToArray();
        Tracer.TraceEvent(
            TraceEventType.Information,
            0,
            "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
            snapshottedHost,
            domains.Length);
        // Failures are only traced. The method returns normally and the remaining hosts are still
        // processed.
        var failed = domainsManager.Register(domains);
        if (failed.Count > 0)
        {
            Tracer.TraceEvent(
                TraceEventType.Error,
                0,
                "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
                snapshottedHost,
                failed.AsString(true, false, " "));
        }
    }

    private static bool IsLocalHost(HostID hostId)
    {
        return hostId == netTable.LocalId;
    }

    /// <summary>
    /// On a mismatch the whole update for that host is skipped, including name, aliases, grouping
    /// and plugins, and an error is traced.
    /// </summary>
    private static bool ClassificationsMatch(Host registeredHost, SnapshottedHost snapshottedHost)
    {
        var registeredClassification = registeredHost.Classification;
        var snapshottedClassification = snapshottedHost.Host.Classification;
        if (registeredClassification.Equals(snapshottedClassification))
        {
            return true;
        }

        Tracer.TraceEvent(
            TraceEventType.Error,
            0,
            "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
            snapshottedClassification,
            registeredClassification);
        return false;
    }
}
