/*
 * Pushes the contents of one Snapshot into the live core components. The constructor resolves the
 * snapshot's hosts once through HostsResolver and shares that array with a ProjectEditorMethodTree
 * and with the permission step. SelectDockingPane runs CheckDatabase on the
 * ProjectEditorMethodTree, then registers connections, permissions, global tags and labelling
 * systems in that order. AllocateBookmark is a separate entry point that calls PublishLine and
 * then RebuildServer on the same ProjectEditorMethodTree.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor {
  internal class ToolboxSettingsMethodTree {
    private readonly Snapshot outputCollection;
    private readonly HostsResolver childWrapper;
    private readonly SnapshottedHost[] previousLine;
    private readonly ProjectEditorMethodTree logCollection;

    public ToolboxSettingsMethodTree(Snapshot outputCollection, HostsResolver childWrapper) {
      this.outputCollection = outputCollection;
      this.childWrapper = childWrapper;
      previousLine = childWrapper.ResolveHostsInSnapshot(outputCollection);
      logCollection = new ProjectEditorMethodTree(previousLine);
    }

    public void SelectDockingPane() {
      logCollection.CheckDatabase(CoreComponentsImporter.DomainsManager,
                                          CoreComponentsImporter.NetTableProvider.NetTable);
      DisconnectBitmap(CoreComponentsImporter.ConnectionsManager);
      OrderToolbar(CoreComponentsImporter.PermissionsManager);
      CopyConnection(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
      JoinView(LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
    }

    public void AllocateBookmark() {
      logCollection.PublishLine(CoreComponentsImporter.DomainsManager,
                                          CoreComponentsImporter.NetTableProvider.NetTable);
      logCollection.RebuildServer(CoreComponentsImporter.DomainsManager);
    }

    private void DisconnectBitmap(ConnectionsManager outputCollection) {
      // Connections come from the snapshot's own NetTable, not from the live NetTable used by the
      // other steps.
      outputCollection.Register(this.outputCollection.NetTable.Connections.ToArray());
    }

    private void OrderToolbar(PermissionsManager outputCollection) {
      foreach (var s in this.outputCollection.Permissions) {
        // Each permission's AppliesTo and Target are mapped through the resolved host array to
        // registered addresses. GetEquivalent then builds the permission that is registered in
        // their place.
        var appliesTo = childWrapper.GetRegisteredAddress(previousLine, s.AppliesTo);
        var target = childWrapper.GetRegisteredAddress(previousLine, s.Target);
        outputCollection.Register(s.GetEquivalent(appliesTo, target));
      }
    }

    private void CopyConnection(GlobalTagsRegistry outputCollection, NetTable childWrapper) {
      // A snapshot with no global tags leaves the registry and the domains' tag references
      // untouched.
      if (this.outputCollection.GlobalTags == null) {
        return;
      }

      outputCollection.CopyConnection(this.outputCollection.GlobalTags);

      // After the snapshot's tags are handed over, tag references on every domain in the live
      // NetTable are resolved against the registry's Lookup. Domains with null Tags contribute
      // nothing, and only GlobalTagReference entries are passed.
      outputCollection.Lookup.ResolveReferences(
        childWrapper.AllDomains.SelectMany(n => n.Tags == null ? Enumerable.Empty<GlobalTagReference>() : n.Tags.OfType<GlobalTagReference>()));
    }

    private void JoinView(LabellingManager outputCollection, NetTable childWrapper) {
      // A snapshot without labelling systems leaves the LabellingManager untouched.
      if (this.outputCollection.LabellingSystems == null) {
        return;
      }

      outputCollection.LoadSnapshot(this.outputCollection.LabellingSystems, childWrapper);
    }
  }
}
