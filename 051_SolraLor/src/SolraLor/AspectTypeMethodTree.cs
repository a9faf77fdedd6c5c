/*
 * Applies one host recovered from a snapshot to its registered entry. The constructor checks that
 * the snapshotted host carries a Host and is resolved, then caches the registered host's address
 * along with the NetTable and DomainsManager it will write to. IncreaseTextFileAndPublishLine runs
 * its steps in a fixed sequence: a DriveManagerMethodTree pass over the name, then the alias list
 * written to the NetTable, then the group assignment in the DomainsManager, and last a
 * ProcessTokenMethodTree pass. Each helper pass sits in its own using block, so it is disposed
 * before the next step begins.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor {
  internal sealed class AspectTypeMethodTree : DisposableObject {
    internal static readonly TraceSource syncObjectIDAndpreviousLine = NetManager.outputCollection;

    private SnapshottedHost previousManagerAndpreviousLine;
    private Address wrapperSetAndpreviousLine;
    private NetTable generatorIDAndpreviousLine;
    private DomainsManager addressDisposedAndpreviousLine;

    /// <summary>
    /// Both checks run before any field is set. The cached address is taken from RegisteredHost
    /// rather than Host, so the later group assignment targets the registered entry.
    /// </summary>
    public AspectTypeMethodTree(SnapshottedHost outputCollection, NetTable childWrapper, DomainsManager previousLine) {
      if (outputCollection.Host == null) {
        throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
      }

      if (!outputCollection.IsResolved) {
        throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");
      }

      previousManagerAndpreviousLine = outputCollection;
      wrapperSetAndpreviousLine = previousManagerAndpreviousLine.RegisteredHost.Address;
      generatorIDAndpreviousLine = childWrapper;
      addressDisposedAndpreviousLine = previousLine;
    }

    private Host UpdateEditorAndPublishLine
    {
      get
      {
        return previousManagerAndpreviousLine.Host;
      }
    }

    public void IncreaseTextFileAndPublishLine() {
      using (var valuesSizeAndPublishLine = new DriveManagerMethodTree(previousManagerAndpreviousLine,
                                                                    generatorIDAndpreviousLine)) {
        valuesSizeAndPublishLine.HideIconAndPublishLine();
      }

      OrderPaneAndPublishLine();
      ViewToolboxAndPublishLine();
      using (var position = new ProcessTokenMethodTree(previousManagerAndpreviousLine, addressDisposedAndpreviousLine)) {
        position.ChangeIconAndPublishLine();
      }
    }

    private void OrderPaneAndPublishLine() {
      // The list starts from the snapshotted host's aliases, not the registered host's, and the
      // whole list replaces the aliases stored under RegisteredHostId. When IsNewAlias is set, one
      // more alias built from the snapshotted host's DeviceID is appended first.
      var aliases = UpdateEditorAndPublishLine.Aliases.DeepClones().ToList();
      if (previousManagerAndpreviousLine.IsNewAlias) {
        aliases.Add(new Alias(UpdateEditorAndPublishLine.DeviceID));
      }

      generatorIDAndpreviousLine.SetHostAliases(previousManagerAndpreviousLine.RegisteredHostId, aliases.ToArray());
    }

    private void ViewToolboxAndPublishLine() {
      var groupingId = UpdateEditorAndPublishLine.GroupingID;
      // A host with no grouping ID is left out of group assignment rather than passing a null
      // group to the DomainsManager.
      if (groupingId == null) {
        return;
      }

      addressDisposedAndpreviousLine.AssignToGroup(wrapperSetAndpreviousLine, groupingId);
    }

    /// <summary>
    /// Fields are cleared only on explicit disposal; base.Dispose still runs in finally on both
    /// paths.
    /// </summary>
    protected override void Dispose(bool canDisposeManagedResources) {
      try {
        if (!canDisposeManagedResources) {
          return;
        }

        addressDisposedAndpreviousLine = null;
        generatorIDAndpreviousLine = null;
        previousManagerAndpreviousLine = null;
      } finally {
        base.Dispose(canDisposeManagedResources);
      }
    }
  }
}
