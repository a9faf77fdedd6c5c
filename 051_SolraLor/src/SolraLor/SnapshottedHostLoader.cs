namespace SolraLor;

using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

/// <summary>
///   Updates a registered host from its equivalent host recovered from a snapshot.
/// </summary>
internal sealed class SnapshottedHostLoader : DisposableObject
{
    /// <summary>
    ///   Source of trace events.
    /// </summary>
    internal static readonly TraceSource Tracer = NetManager.rootVersion;
    private NetTable netTable;
    private DomainsManager domainsManager;
    private Address registeredAddress;
    private SnapshottedHost snapshottedHost;

    /// <summary>
    ///   Initialises a new instance of the <see cref="SnapshottedHostLoader" /> class.
    /// </summary>
    /// <param name="snapshottedHost">The snapshotted host.</param>
    /// <param name="localNetTable">The local net table.</param>
    /// <param name="domainsManager">The domains manager.</param>
    /// <exception cref="ArgumentException">
    ///   Thrown if the snapshotted host's <see cref="Host" /> is null or its host ID has not been resolved.
    /// </exception>
    public SnapshottedHostLoader(SnapshottedHost snapshottedHost, NetTable localNetTable, DomainsManager domainsManager)
    {
        // Both checks run before any field is set, so a failed construction leaves nothing half
        // set up.
        if (snapshottedHost.Host == null)
        {
            throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
        }

        if (snapshottedHost.IsResolved)
        {
            this.snapshottedHost = snapshottedHost;
            // The address is captured now because grouping uses it after the name update.
            registeredAddress = this.snapshottedHost.RegisteredHost.Address;
            netTable = localNetTable;
            this.domainsManager = domainsManager;
            return;
        }

        throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");
    }

    private Host RecoveredHost => snapshottedHost.Host;

    /// <summary>
    ///   Updates the registered host with the host deserialised from
    ///   the snapshot.
    /// </summary>
    public void UpdateRegisteredHost()
    {
        // The name update runs first and is disposed before the aliases, grouping and plugins are
        // changed.
        using (var nameUpdater = new HostNameUpdater(snapshottedHost, netTable))
        {
            nameUpdater.UpdateName();
        }

        UpdateAliases();
        UpdateGrouping();
        using (var editor = new PluginEditor(snapshottedHost, domainsManager))
        {
            editor.AddAssembly();
        }
    }

    private void UpdateAliases()
    {
        // The aliases are cloned, so the registered host never shares alias objects with the
        // snapshot.
        var aliases = RecoveredHost.Aliases.DeepClones().ToList();
        if (snapshottedHost.IsNewAlias)
        {
            // For a host flagged as a new alias, its device ID is added as an extra alias.
            aliases.Add(new Alias(RecoveredHost.DeviceID));
        }

        // This replaces the whole alias set rather than merging it.
        netTable.SetHostAliases(snapshottedHost.RegisteredHostId, aliases.ToArray());
    }

    private void UpdateGrouping()
    {
        var groupingId = RecoveredHost.GroupingID;
        // A null grouping ID leaves the current group assignment unchanged.
        if (groupingId != null)
        {
            domainsManager.AssignToGroup(registeredAddress, groupingId);
        }
    }

    protected override void Dispose(bool canDisposeManagedResources)
    {
        try
        {
            if (canDisposeManagedResources)
            {
                domainsManager = null;
                netTable = null;
                snapshottedHost = null;
            }
        }
        finally
        {
            base.Dispose(canDisposeManagedResources);
        }
    }
};
