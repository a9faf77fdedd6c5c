/*
 * Removes snapshot-loaded state. It deregisters from the domains manager the domains listed by its
 * EmulatorContext, then unregisters the global tags and clears label associations.
 */
using System.Diagnostics;

using PRIRORA.UtilsLib;

using PRIRORA.SolraLor.Labelling;
using System.Linq;

namespace PRIRORA.SolraLor.Snapshotting
{
    internal sealed class StubConverter
    {
        private readonly EmulatorContext snapshotContext;

        internal StubConverter()
        {
            snapshotContext = new EmulatorContext();
        }
        public void JoinPane()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

            // The domains are copied to an array before deregistration, so Deregister receives a
            // fixed list.
            CoreComponentsImporter.DomainsManager.Deregister(snapshotContext.JoinPane.ToArray());

            CoreComponentsImporter.GlobalTagsRegistry.UnregisterPage();
            LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}
