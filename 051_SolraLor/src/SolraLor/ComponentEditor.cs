namespace SolraLor;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Extracts a network subhost from a network snapshot.
/// </summary>
internal sealed class ComponentEditor : DisposableObject
{
    private Host registeredHost;
    private SnapshottedHost snapshottedHost;
    private DomainsManager domainsManager;

    /// <summary>
    /// SubHostExtractor constructor.
    /// </summary>
    /// <param name="snapshottedHost">SnapshottedHost of which to extract subhosts.</param>
    /// <param name="domainsManager">DomainsManager to which to register the subhosts.</param>
    /// <exception cref="System.ArgumentException">If <paramref name="snapshottedHost"/> has not been resolved
    /// to a registered Host.</exception>
    public ComponentEditor(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
    {
        // Fails fast here so that later steps can rely on having a registered host to attach
        // subhosts to.
        registeredHost = snapshottedHost.RegisteredHost ?? throw new System.ArgumentException("Snapshotted host has not been resolved to a registered Host", nameof(snapshottedHost));
        this.snapshottedHost = snapshottedHost;
        this.domainsManager = domainsManager;
    }

    private IEnumerable<SubHost> SubHosts =>
        snapshottedHost.Host.SubDomains.Cast<SubHost>();

    /// <summary>
    /// Registers a deep clone of each subhost to the DomainsManager passed to this instance's constructor.
    /// </summary>
    public void FormatForm() =>
        domainsManager.Register(BuildSubHostClones());

    /// <summary>
    /// Subhosts are cloned, so the snapshot's own subhosts are never modified or registered. Each
    /// clone is attached to the registered host before filtering.
    /// </summary>
    private Domain[] BuildSubHostClones()
    {
        SubHost[] subHosts = SubHosts.DeepClones().ToArray();
        AttachToRegisteredHost(subHosts);

        // Clones whose address already resolves to a domain are dropped, so an existing subhost is
        // not registered twice. If all are dropped, an empty array is registered.
        return (from subHost in subHosts
                where IsUnregistered(subHost)
                select subHost).ToArray();
    }

    private void AttachToRegisteredHost(SubHost[] subHosts)
    {
        foreach (SubHost subHost in subHosts)
        {
            subHost.FreeClient(registeredHost);
        }
    }

    /// <summary>
    /// Dispose managed resources.
    /// </summary>
    /// <param name="canDisposeManagedResources">True to dispose managed resources, false otherwise.</param>
    protected override void Dispose(bool canDisposeManagedResources)
    {
        try
        {
            if (canDisposeManagedResources)
            {
                // References are only released here. The objects they point to are not disposed,
                // because this class does not own them.
                registeredHost = null;
                snapshottedHost = null;
                domainsManager = null;
            }
        }
        finally
        {
            base.Dispose(canDisposeManagedResources);
        }
    }

    private bool IsUnregistered(SubHost subHost) =>
        domainsManager.GetDomain(subHost.Address) == null;
}
