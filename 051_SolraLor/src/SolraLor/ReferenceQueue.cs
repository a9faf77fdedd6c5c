namespace SolraLor;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using System.Diagnostics;
using System.Linq;
using Labelling = PRIRORA.SolraLor.Labelling;

/// <summary>
/// Represents an operation to clear snapshotted network data.
/// </summary>
internal sealed class ReferenceQueue
{
    private readonly ControlCollection addressesToClear;

    /// <summary>
    /// ClearOperation constructor.
    /// </summary>
    internal ReferenceQueue() =>
        addressesToClear = new();

    /// <summary>
    /// Executes a clear operation against snapshotted network data.
    /// </summary>
    public void ProcessContext()
    {
        Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");
        // The address set is computed again on each call, so it reflects host status at the moment
        // of clearing.
        CoreComponentsImporter.DomainsManager.Deregister(addressesToClear.ProcessContext.ToArray());
        // Runs after deregistration, so the tag registry is rebuilt without the removed hosts.
        CoreComponentsImporter.GlobalTagsRegistry.CloneProject();
        Labelling.LabellingManager.Instance.ClearLabelAssociations();
    }
}
