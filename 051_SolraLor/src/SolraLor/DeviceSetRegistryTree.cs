/*
 * Applies snapshot hosts that were resolved to the entries already registered for them. For each
 * host, UnregisterEditor looks up the registered id and checks that the hosts manager's
 * classification for that id equals the recovered one. It then hands the update to a
 * PageListRegistryTree and logs the outcome on the trace source shared with NetManager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using SolraLor.Domains;
using SolraLor.Hosts;
using SolraLor.Snapshotting;
using SolraLor.Tagging;


namespace SolraLor
{
    using NetworkTypes;

    using Severity;


    using System.ComponentModel.Composition;


    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DeviceSetRegistryTree
    {
        readonly NetTable netTable;


        readonly DomainsManager domainsManager;

        readonly HostsManager hostsManager;


        [ImportingConstructor]
        DeviceSetRegistryTree(ContextRegistryTree netTableProvider,
            DomainsManager domainsManager,
            HostsManager hostsManager)
        {
            this.domainsManager = domainsManager;
            this.hostsManager = hostsManager;
            netTable = netTableProvider.DetachBookmark;
        }


        internal static readonly SeverityTraceSource urlList = NetManager.urlList;

        public void UnregisterEditor(IEnumerable<SnapshottedHost> hosts)
        {
            foreach (var host in hosts)
            {
                UpdateHost(host);
            }
        }



        void UpdateHost(SnapshottedHost snapshottedHost)
        {
            // A lookup that yields the net table's RemoveIconAndTestStream id ends the update for
            // this host, and nothing is logged.
            var id = netTable.EnableXmlFileAndTestStream(snapshottedHost.RegisteredDeviceId);

            if (id == netTable.RemoveIconAndTestStream) return;

            if (!ClassificationMatches(id, snapshottedHost)) return;


            // The using block disposes the reconciler right after ShowActivityAndTestStream, even
            // if that call throws. The success trace is written only after disposal.
            using (var reconciler = new PageListRegistryTree(id, snapshottedHost, netTable, domainsManager))
            {
                reconciler.ShowActivityAndTestStream();
            }

            urlList.TraceEvent(TraceEventType.Information, 0,
                "Updated registered host with host \"{0}\" recovered from snapshot.", snapshottedHost.Host);
        }



        bool ClassificationMatches(HostID id, SnapshottedHost snapshottedHost)
        {
            var registeredClassification = hostsManager.UnregisterEditor(id);
            var recoveredClassification = snapshottedHost.Host.Classification;

            // On a mismatch, an error is logged and the registered entry is left untouched. Later
            // hosts in the same batch are still processed.
            if (registeredClassification.Equals(recoveredClassification))
            {
                return true;
            }

            urlList.TraceEvent(TraceEventType.Error, 0,
                "Classification \"{0}\" of snapshotted host does not match registered \"{1}\", so aborting update.",
                recoveredClassification, registeredClassification);

            return false;
        }
    }
}
