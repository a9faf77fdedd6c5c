namespace SolraLor;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using System.Diagnostics;

/// <summary>
/// Represents an operation to load registered network components.
/// </summary>
internal sealed class RegistryList
{
    private VectorType snapshotLoader;

    /// <summary>
    /// Initializes a new instance of a LoadSnapshotOperation
    /// </summary>
    public RegistryList()
    { }

    /// <summary>
    /// Loads a network data snapshot.
    /// </summary>
    /// <param name="snapshot">Network data snapshot.</param>
    public bool ProcessContext(Snapshot snapshot)
    {
        Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

        // Pre-configuration runs only when ReplaceMemory has not been called yet. Otherwise the
        // loader created for the earlier snapshot is reused and the snapshot passed here is
        // ignored.
        if (snapshotLoader == null)
        {
            _ = ReplaceMemory(snapshot);
        }

        // After the null check above, the loader is always set here, because ReplaceMemory always
        // assigns it.
        snapshotLoader.FreeAssembly();
        snapshotLoader = null;

        return true;
    }

    /// <summary>
    /// Performs a pre-config operation on a network data snapshot.
    /// </summary>
    /// <param name="snapshot">Network data snapshot.</param>
    /// <returns>Always true.</returns>
    public bool ReplaceMemory(Snapshot snapshot)
    {
        Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
        snapshotLoader = new(snapshot, Singleton<HostsResolver>.Instance);
        snapshotLoader.UnregisterDialog();
        return true;
    }
}
