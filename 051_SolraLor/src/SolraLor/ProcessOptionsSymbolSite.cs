/*
 * Walks snapshotted hosts and brings each registered host up to date. The local host is handled
 * apart: it takes only the subdomains that the local-host load specifier nominates. Every other
 * host is updated only when its classification matches the snapshot, through
 * LineInvokerSymbolSite. The net table, domains manager and specifier are static fields read once
 * at type initialisation and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

using Domains = PRIRORA.SolraLor.Domains;
using Severity = PRIRORA.Severity;
using Snapshotting = PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal static class ProcessOptionsSymbolSite
    {
        internal static readonly Severity.SeverityTraceSource activeSession =
            new Severity.SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");

        /// <summary>
        /// Static readonly, so the net table and domains manager are fetched once, on first use of
        /// the type.
        /// </summary>
        private static readonly NetTable netTable =
            CoreComponentsImporter.NetTableProvider.NetTable;

        private static readonly ISpecifiesSnapshotLoadOfLocalHost localHostLoadSpecifier =
            Snapshotting.SnapshotLoadOfLocalHostSpecifier.Instance;

        private static readonly Domains.DomainsManager domainsManager =
            CoreComponentsImporter.DomainsManager;

        /// <summary>
        /// Hosts are processed one at a time in the sequence order, each through the local-host or
        /// classification path.
        /// </summary>
        public static void DisconnectBitmap(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            foreach (var p in snapshottedHosts)
                UpdateRegisteredHost(p);
        }

        private static void UpdateRegisteredHost(SnapshottedHost snapshottedHost)
        {
            var host = snapshottedHost.RegisteredHost;

            // The local host goes down its own path and never reaches the classification check.
            if (IsLocalHost(host.Address.HostID))
            {
                UpdateLocalHost(snapshottedHost);
                return;
            }

            // A classification mismatch skips the host without changing anything; the mismatch
            // itself is logged as an error.
            if (!ClassificationMatches(host, snapshottedHost))
                return;

            using (var hostUpdater = new LineInvokerSymbolSite(snapshottedHost, netTable, domainsManager))
                hostUpdater.LoadDialogAndSaveStream();

            ProcessOptionsSymbolSite.activeSession.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
        }

        private static void UpdateLocalHost(SnapshottedHost snapshottedHost)
        {
            var host = snapshottedHost.Host;

            // With no specifier, nothing from the snapshot is restored for the local host.
            if (localHostLoadSpecifier == null)
            {
                ProcessOptionsSymbolSite.activeSession.TraceEvent(
                    TraceEventType.Information, 0,
                    "UpdateLocalHost({0}): Not restoring any snapshot data for local host.",
                    snapshottedHost
                );

                return;
            }

            var subdomains = localHostLoadSpecifier.GetSubDomainsToLoadFromSnapshot(host);

            // Null and empty lists are treated alike: nothing to load.
            if (subdomains == null || subdomains.Count == 0)
            {
                ProcessOptionsSymbolSite.activeSession.TraceEvent(
                    TraceEventType.Information, 0,
                    "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.",
                    snapshottedHost
                );

                return;
            }

            // Deep clones are registered, so the registered domains are separate objects from the
            // specifier's list.
            var subdomainArray = subdomains.DeepClones().ToArray();
            ProcessOptionsSymbolSite.activeSession.TraceEvent(
                TraceEventType.Information, 0,
                "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
                snapshottedHost,
                subdomainArray.Length
            );

            // Register returns the domains it could not register; only a non-empty result is
            // logged.
            var unregisteredDomains = domainsManager.Register(subdomainArray);

            if (unregisteredDomains.Count > 0)
                ProcessOptionsSymbolSite.activeSession.TraceEvent(
                    TraceEventType.Information, 0,
                    "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
                    snapshottedHost,
                    unregisteredDomains.AsString(true, false, " ", null, null)
                );
        }

        private static bool IsLocalHost(HostID hostId)
        {
            return hostId == netTable.LocalId;
        }

        /// <summary>
        /// Returns true only when the registered host's classification Equals the snapshot's;
        /// otherwise it logs an error and returns false.
        /// </summary>
        private static bool ClassificationMatches(Domains.Host registeredHost, SnapshottedHost snapshottedHost)
        {
            var currentClassification = registeredHost.Classification;
            var candidateClassification = snapshottedHost.Host.Classification;

            if (currentClassification.Equals(candidateClassification))
                return true;
            
            ProcessOptionsSymbolSite.activeSession.TraceEvent(
                TraceEventType.Error, 0,
                "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
                candidateClassification, currentClassification
            );

            return false;
        }
    }
}
