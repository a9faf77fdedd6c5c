/*
 * Resets SolraLor state before snapshotted data is loaded. Construction creates the address
 * collector. SaveStream traces the step, deregisters the collected addresses from DomainsManager,
 * calls GlobalTagsRegistry.IncreaseSolution and clears all label associations.
 */
using System.Linq;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Labelling;


namespace SolraLor
{
    /// <summary>
    /// Clears the SolraLor-related data before snapshotted data is loaded.
    /// </summary>
    internal sealed class DirectoryContextSymbolSite
    {
        private readonly FunctionStreamSymbolSite addressesToDeregister;

        internal DirectoryContextSymbolSite()
        {
            addressesToDeregister = new FunctionStreamSymbolSite();
        }

        /// <summary>
        /// Deregister the snapshotted SolraLor-related data.
        /// </summary>
        public void SaveStream()
        {
            Snapshotter.Trace.TraceEvent(
                System.Diagnostics.TraceEventType.Information,
                0,
                "Clearing snapshotted SolraLor data.");

            // The collector recomputes its set from the current hosts each time SaveStream is
            // read, so the addresses dropped are those present when this call runs, not when the
            // object was built.
            DomainsManager.Deregister(addressesToDeregister.SaveStream.ToArray());

            GlobalTagsRegistry.IncreaseSolution();

            LabellingManager.Instance.ClearLabelAssociations();
        }
    }

}
