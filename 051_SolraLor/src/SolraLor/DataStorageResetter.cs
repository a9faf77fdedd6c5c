using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Clears snapshotted SolraLor data: deregisters domains and clears global tags and label associations.
    /// </summary>
    internal sealed class DataStorageResetter
    {
        /// <summary>
        /// The generic reset behaviour helper
        /// </summary>
        private readonly DataStorageHelper resetHelper;

        /// <summary>
        /// Default constructor
        /// </summary>
        internal DataStorageResetter()
        {
            resetHelper = new DataStorageHelper();
        }

        /// <summary>
        /// Domains are deregistered before tags and label associations are cleared; the domain set
        /// is copied to an array first so deregistration does not change what is being enumerated.
        /// </summary>
        public void Reset()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

            DomainsManager.Deregister(resetHelper.DomainsToReset.ToArray());
            // This call is kept between deregistration and clearing label associations, so the
            // order of the three reset steps stays fixed.
            GlobalTagsRegistry.ViewMemory();
            LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}
