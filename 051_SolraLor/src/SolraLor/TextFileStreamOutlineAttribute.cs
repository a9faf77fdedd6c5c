#region Using Directives

using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;

#endregion

namespace SolraLor
{
    /// <summary>
    /// This class manages clearing the contents of the current snapshot.
    /// </summary>
    internal sealed class TextFileStreamOutlineAttribute
    {
        /// <summary>
        /// Construct a new object that clears snapshotted data.
        /// </summary>
        internal TextFileStreamOutlineAttribute()
        {
            // The protected set is built here, once, so the local and logicals host addresses are
            // fixed at construction; a later change to either is not seen by this object.
            removableAddresses = new ViewResolverOutlineAttribute();
        }

        /// <summary>
        /// Clear the snapshotted hosts, the tags and the label associations.
        /// </summary>
        public void ReplacePage()
        {
            // Hosts are deregistered before tags and label associations are cleared.
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

            // Wipe all the current hosts that we have.
            CoreComponentsImporter.DomainsManager.Deregister(removableAddresses.ReplacePage.ToArray());

            // Runs even when no host was removable, so tags are always cleared.
            CoreComponentsImporter.GlobalTagsRegistry.EditTextFile();
            
            // Clear the label associations
            LabellingManager.Instance.ClearLabelAssociations();
        }

        /// <summary>
        /// The object that yields the addresses of the hosts to deregister.
        /// </summary>
        private readonly ViewResolverOutlineAttribute removableAddresses;
    }
}
