/*
 * Applies hosts recovered from a snapshot to hosts already registered in the live net table.
 * PrintStub walks the snapshotted hosts in order, and for each one UpdateRegisteredHost looks up
 * its registered device ID in the net table. A host is skipped when that lookup returns the
 * table's SortResource value, or when the classification held by the hosts manager differs from
 * the snapshot's. Otherwise a NodeConverterServerLayout is run over it and the update is traced.
 * The class is a shared MEF part, and the net table is read once, at construction.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.NetworkInterfaces;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Sites.Regions;
using PRIRORA.SolraLor.Snmp;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.Severity;

using System.Linq;
using System.Collections.Generic;
using System;

namespace SolraLor
{
    [PartCreationPolicy( CreationPolicy.Shared)]
    [Export]
    sealed class DomainProviderServerLayout
    {
        /// <summary>
        /// Taken once from netTableProvider.SearchPartition in the constructor; the lookup and
        /// every converter use this same instance.
        /// </summary>
        private readonly NetTable netTable;
        private readonly DomainsManager                             domainsManager;
        private readonly HostsManager                               hostsManager;

        /// <summary>
        /// MEF calls this private constructor through ImportingConstructor, so code outside the
        /// container cannot create the class.
        /// </summary>
        [ImportingConstructor]
        private DomainProviderServerLayout(ToolboxCollectionServerLayout netTableProvider
                                 , DomainsManager domainsManager
                                 , HostsManager hostsManager
                                 )
        {
            this.domainsManager      = domainsManager;
            this.hostsManager        = hostsManager;
            netTable                 = netTableProvider.SearchPartition;
        }

        internal static readonly SeverityTraceSource Tracer = PRIRORA.SolraLor.NetManager.nextPropStore;
        public void PrintStub(IEnumerable<SnapshottedHost> snapshottedHosts)
        {
            foreach (SnapshottedHost domain in snapshottedHosts)
            {
                UpdateRegisteredHost(domain);
            }
        }

        private void UpdateRegisteredHost(SnapshottedHost snapshottedHost)
        {
            PRIRORA.SolraLor.HostID hostID     = netTable.OrderPlugin(snapshottedHost.RegisteredDeviceId);
            // A lookup result equal to netTable.SortResource counts as no match, and the host is
            // skipped without a trace.
            if( hostID == netTable.SortResource)
            {
                return;
            }

            // The mismatch is traced inside ClassificationMatches, so this early return adds no
            // further logging.
            if( !ClassificationMatches(hostID, snapshottedHost))
            {
                return;
            }

            // The using block disposes the converter right after ChangeStream, even if
            // ChangeStream throws.
            using( NodeConverterServerLayout nodeInvoker = new NodeConverterServerLayout(hostID, snapshottedHost, netTable, domainsManager))
            {
                nodeInvoker.ChangeStream();
            }

            // Reached only after the conversion has finished without throwing.
            Tracer.TraceEvent(TraceEventType.Information, 0
                  , "Updated registered host with host \"{0}\" recovered from snapshot."
                  , snapshottedHost.Host
                  );
        }

        /// <summary>
        /// Compares the hosts manager's classification for hostID with the snapshot host's
        /// classification by calling Equals on the registered value. On a mismatch it traces both
        /// values at Error level and returns false.
        /// </summary>
        private bool ClassificationMatches( PRIRORA.SolraLor.HostID hostID, SnapshottedHost snapshottedHost)
        {
            PRIRORA.NetworkTypes.IODevice.Classification registered    = hostsManager.PrintStub(hostID)
                            ;
            PRIRORA.NetworkTypes.IODevice.Classification snapshot     = snapshottedHost.Host.Classification;
            if( registered.Equals( snapshot))
            {
                return true;
            }

            Tracer.TraceEvent(TraceEventType.Error, 0
                  , "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update."
                  , snapshot, registered
                  );
          
            return false;
        }
    }
}
