namespace SolraLor;

using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

/// <summary>
///   Provides the ability to update a host object with it's equivalent <see cref="SnapshottedHost">host recovered from a
///   snapshot</see>.
/// </summary>
internal sealed class HostNameUpdater : DisposableObject
{
    /// <summary>
    ///   Source of trace events.
    /// </summary>
    internal static readonly TraceSource Tracer = NetManager.rootVersion;
    private Host registeredHost;
    private readonly string snapshottedName;
    private bool registeredHostIsLocalHost;

    /// <summary>
    ///   Initialises a new instance of the <see cref="HostNameUpdater" /> class.
    /// </summary>
    /// <param name="snapshottedHost">
    ///   A host <see cref="SnapshottedHost">recovered from a snapshot</see>, used to update the
    ///   reference host host.
    /// </param>
    /// <param name="localNetTable">The local net table.</param>
    public HostNameUpdater(SnapshottedHost snapshottedHost, NetTable localNetTable)
    {
        // The name comes from the snapshot and the target is the registered host. Resolving the
        // snapshotted host must have set RegisteredHost, otherwise this throws.
        registeredHost = snapshottedHost.RegisteredHost;
        snapshottedName = snapshottedHost.Host.Name;
        // The local-host check is made once, here, comparing the registered address with the local
        // net table ID.
        RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(localNetTable.LocalId);
    }

    private bool RegisteredHostIsLocalHost
    {
        get => registeredHostIsLocalHost;
        set => registeredHostIsLocalHost = value;
    }

    /// <summary>
    ///   Updates the reference host host.
    /// </summary>
    public void UpdateName()
    {
        // The local host keeps its own name. A snapshot never renames it.
        if (RegisteredHostIsLocalHost)
        {
            Tracer.TraceEvent(
                TraceEventType.Information,
                0,
                "Not updating name of local host to \"{0}\".",
                snapshottedName);
            return;
        }

        var currentName = registeredHost.Name;
        // An equal name needs no assignment, which also avoids a log entry for a no-op change.
        if (currentName == snapshottedName)
        {
            return;
        }

        Tracer.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", currentName, snapshottedName);
        registeredHost.Name = snapshottedName;
    }

    /// <summary>
    ///   Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    protected override void Dispose(bool canDisposeManagedResources)
    {
        try
        {
            if (canDisposeManagedResources)
            {
                // Only the reference is dropped. The host itself belongs to the net table.
                registeredHost = null;
            }
        }
        finally
        {
            base.Dispose(canDisposeManagedResources);
        }
    }
};
