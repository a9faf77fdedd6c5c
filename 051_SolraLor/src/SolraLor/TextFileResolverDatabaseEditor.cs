/*
 * Clears snapshotted data by deregistering every address the collector returns and then calling
 * GlobalTagsRegistry.ExtractBuilder.
 */
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class TextFileResolverDatabaseEditor
    {
        readonly TextFileDesignerDatabaseEditor addressCollector;

        internal TextFileResolverDatabaseEditor()
        {
            addressCollector = new TextFileDesignerDatabaseEditor();
        }


        public void ExtractControl()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

            // The address set is collected again on every call, so it matches the current host
            // statuses.
            DomainsManager.Deregister(addressCollector.ExtractControl.ToArray());
            GlobalTagsRegistry.ExtractBuilder();
        }

    }
}
