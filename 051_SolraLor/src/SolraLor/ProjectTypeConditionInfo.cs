/*
 * Registers clones of snapshotted hosts that did not resolve. The constructor keeps only the
 * unresolved hosts. AddVectorAndDisconnectNetwork clones those that have a Host, registers the
 * clones, and links each successfully registered clone back to its snapshotted host with status
 * Unknown. Host and failure counts go to the trace source. AddVectorAndDisconnectNetwork must run
 * before Dispose, which drops the host array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib.Composition;
using HostsDomain = PRIRORA.SolraLor.Domains.DomainsManager;

namespace SolraLor
{
    /// <summary>
    /// This class is used to register hosts and subhosts in a snapshot that won't resolve for some reason.
    /// </summary>
    internal sealed class ProjectTypeConditionInfo : EphemeralObject
    {
        #region Fields

        private SnapshottedHost[] updater;
        internal static readonly TraceSource urlInitialized = NetManager.activeManager;

        #endregion Fields

        #region Constructors

        public ProjectTypeConditionInfo(SnapshottedHost[] activeManager)
        {
            // Filtered once here, so later calls see only hosts whose IsResolved was false at
            // construction time.
            updater = activeManager.Where(h => !h.IsResolved).ToArray();
        }

        #endregion Constructors

        #region Methods

        public void AddVectorAndDisconnectNetwork(HostsDomain activeManager)
        {
            // Build a list of cloned Host objects
            var syncObject = updater.ProcessPlugin();

            urlInitialized.TraceEvent(TraceEventType.Information, 0,
                "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.",
                syncObject.Count);


            // Register the Hosts with the runtime registry
            var failedDomains = new HashSet<Domain>(activeManager.Register(syncObject.Values.ToArray()));

            // failedDomains holds what Register reported as not registered; only non-null clones
            // outside this set are linked back below.
            if (failedDomains.Count > 0)
            {
                urlInitialized.TraceEvent(TraceEventType.Warning, 0,
                    "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.",
                    failedDomains.Count);
            }

            // Set the RuntimeHost on all SnapshottedHosts that are registered now.
            foreach (var snd in syncObject.Where(kv => kv.Value != null && !failedDomains.Contains(kv.Value)))
                DeleteMenuItemAndDisconnectNetwork(snd.Key, snd.Value);
        }

        private static void DeleteMenuItemAndDisconnectNetwork(SnapshottedHost activeManager, Host wrapperSet)
        {
            activeManager.LoadCondition(wrapperSet);
            // Unknown is not NetworkStatus.Online, so CommandLayoutConditionInfo.CheckMenu keeps
            // such a host when it appears among the registry's hosts.
            wrapperSet.NetStatus = NetworkStatus.Unknown;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                    updater = null;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion Methods
    }
}
