/*
 * Applies each resolved snapshotted host to the registered hosts. The class is exported as a
 * single shared MEF part. PublishGroup walks the hosts in order. For the local host, it registers
 * with the domains manager only the domains that the local-host specifier nominates. For any other
 * host, it runs BitmapSiteGroupAttribute only when the classifications match. The net table and
 * domains manager are fetched from CoreComponentsImporter on each access.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

	[Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class EmulatorTreeGroupAttribute
    {
        internal static readonly SeverityTraceSource handlerCount = new SeverityTraceSource("SolraLor.Snapshotting.RegisteredHostsUpdater");
        private NetTable NetTable
        {
            get { return CoreComponentsImporter.NetTableProvider.NetTable; }
        }
        private ISpecifiesSnapshotLoadOfLocalHost LocalHostSpecifier
        {
            get { return SnapshotLoadOfLocalHostSpecifier.Instance; }
        }
        private DomainsManager DomainsManager
        {
            get { return CoreComponentsImporter.DomainsManager; }
        }
		public void PublishGroup(IEnumerable<SnapshottedHost> snapshottedHosts)
		{
			PriroraAssert.Assert(snapshottedHosts != null);
			// Every host must be resolved, because BitmapSiteGroupAttribute throws
			// ArgumentException for an unresolved one.
			PriroraAssert.Assert(PriroraAssert.ForAll(snapshottedHosts, (SnapshottedHost h) => h.IsResolved));
			// An exception from one host leaves the loop, so the hosts after it are not updated.
			using (IEnumerator<SnapshottedHost> enumerator = snapshottedHosts.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SnapshottedHost current = enumerator.Current;
					this.UpdateHost(current);
				}
			}
		}
        private void UpdateHost(SnapshottedHost snapshottedHost)
        {
            PriroraAssert.Assert(snapshottedHost != null);
            PriroraAssert.Assert(snapshottedHost.IsResolved);
            Host host = snapshottedHost.RegisteredHost;
            // The local check uses the registered host's ID. The local host therefore skips the
            // classification check and the name, alias and grouping update.
            if (this.IsLocalHost(host.Address.HostID))
            {
                UpdateLocalHost(snapshottedHost);
                return;
            }

            // On a mismatch the error has already been logged, and this host is left unchanged.
            if (!this.ClassificationsMatch(host, snapshottedHost))
            {
                return;
            }

            using (BitmapSiteGroupAttribute updater = new BitmapSiteGroupAttribute(snapshottedHost, NetTable, DomainsManager))
            {
                updater.RegisterDeploymentAndClearServer();
            }

            handlerCount.TraceEvent(TraceEventType.Information, 0, "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
        }
        private void UpdateLocalHost(SnapshottedHost snapshottedHost)
        {
            Host host = snapshottedHost.Host;
            // A null specifier means nothing is restored for the local host.
            if (LocalHostSpecifier == null)
            {
                handlerCount.TraceEvent(
                    TraceEventType.Information, 0, "UpdateLocalHost({0}): Not restoring any snapshot data for local host.", snapshottedHost);

                return;
            }

           HashSet<Domain> domains2Load = LocalHostSpecifier.GetSubDomainsToLoadFromSnapshot(host);
            // A null set and an empty set are treated the same, and nothing is registered.
            if (domains2Load == null || domains2Load.Count == 0)
            {
                handlerCount.TraceEvent(
                    TraceEventType.Information, 
                    0, 
                    "UpdateLocalHost({0}): Specifier has specified no domains to be loaded from snapshot.", 
                    snapshottedHost);

                return;
            }

            Domain[] domains = domains2Load.DeepClones().ToArray();
            handlerCount.TraceEvent(
                TraceEventType.Information,
                0,
                "UpdateLocalHost({0}): Specifier has nominated {1} domains to be loaded.",
                snapshottedHost,
                domains.Length);

            // Register returns the domains it did not commit. A non-empty result is only logged as
            // an error, and no exception is thrown.
            List<Domain> uncomittedDomains = DomainsManager.Register(domains);
            if (uncomittedDomains.Count > 0)
            {
                handlerCount.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "UpdateLocalHost({0}): Failed to register one or more domains:\n{1}",
                    snapshottedHost,
                    uncomittedDomains.AsString(true, false, " "));
            }
        }
        private bool IsLocalHost(HostID hostId)
        {
            return hostId == NetTable.LocalId;
        }
        /// <summary>
        /// Returns true only when Equals holds. Otherwise it logs both classifications and returns
        /// false.
        /// </summary>
        private bool ClassificationsMatch(Host registeredHost, SnapshottedHost snapshottedHost)
        {
            PriroraAssert.Assert(snapshottedHost != null);
            Classification registeredClassification = registeredHost.Classification;
            Classification snapshotClassification = snapshottedHost.Host.Classification;
            if (registeredClassification.Equals(snapshotClassification))
            {
                return true;
            }

            handlerCount.TraceEvent(
                TraceEventType.Error,
                0,
                "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
                snapshotClassification,
                registeredClassification);

            return false;
        }
    }
}
