using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Extensions;

namespace SolraLor
{
    /// <summary>
    /// A class used to deregister SolraLor hosts saved in snapshots from SolraLor data manager and track manager.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared), Export]
    internal sealed class PageListMemoryResolver
    {
        private readonly PageTreeMemoryResolver netManagers;
        private readonly NetworkCollectionMemoryResolver monitoredAddresses;

        #region Construction

        [ImportingConstructor]
        private PageListMemoryResolver(PageTreeMemoryResolver netManagers, NetworkCollectionMemoryResolver monitoredAddresses)
        {
            this.netManagers = netManagers;
            this.monitoredAddresses = monitoredAddresses;
        }
        #endregion

        #region Public

        /// <summary>De-restore registered SolraLor hosts
        /// <para>Enumerates registered Hosts and tries to de-restore each one
        /// in Domains manager and TagManager, relying on the address key.</para>
        /// </summary>
        public void LoadEditor()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");
            // The address set is taken fresh here, so only hosts that are not online at this
            // moment are deregistered; online hosts keep their registration.
            netManagers.DomainsManager.Deregister(monitoredAddresses.CopyResource.ToArray());
            // Runs after the domain deregistration, so the tag registry is handled once the
            // domains are gone.
            netManagers.GlobalTagsRegistry.ListConnection();
        }

        #endregion

        #region Private

        #endregion
    }
}
