/*
 * Copies the name of a snapshotted host onto its registered host entry. The constructor captures
 * the registered host, the snapshot's host name and whether the registered host is the local one,
 * so HideIconAndPublishLine works only from those captured values. The local host is never renamed
 * here, and an unchanged name produces neither a trace nor a write.
 */
using System;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor {
  internal sealed class DriveManagerMethodTree : DisposableObject {
    internal static readonly TraceSource syncObjectIDAndpreviousLine = NetManager.outputCollection;

    private Host syncObjectInitializedAndpreviousLine;
    private readonly string valuesCacheAndpreviousLine;
    private bool userDataCacheAndpreviousLine;

    public DriveManagerMethodTree(SnapshottedHost outputCollection, NetTable childWrapper) {
      syncObjectInitializedAndpreviousLine = outputCollection.RegisteredHost;
      valuesCacheAndpreviousLine = outputCollection.Host.Name;
      // Comparing the registered address's HostID with the NetTable's LocalId decides, once at
      // construction, whether the rename is skipped later.
      RegisteredHostIsLocalHost = syncObjectInitializedAndpreviousLine.Address.HostID.Equals(childWrapper.LocalId);
    }

    private bool RegisteredHostIsLocalHost
    {
      get
      {
        return userDataCacheAndpreviousLine;
      }
      set
      {
        userDataCacheAndpreviousLine = value;
      }
    }

    public void HideIconAndPublishLine() {
      if (RegisteredHostIsLocalHost) {
        // Don't update name of local host; whenever it is re-named it updates its own entry in the registered
        // host set
        syncObjectIDAndpreviousLine.TraceEvent(TraceEventType.Information,
                                               0,
                                               "Not updating name of local host to \"{0}\".",
                                               valuesCacheAndpreviousLine);
        return;
      }

      var nameToUpdate = syncObjectInitializedAndpreviousLine.Name;
      // Example: registered name "alpha" with snapshot name "alpha" returns here silently; "alpha"
      // against "beta" falls through, is traced, and sets the registered host's Name to "beta".
      if (nameToUpdate == valuesCacheAndpreviousLine) {
        return;
      }

      syncObjectIDAndpreviousLine.TraceEvent(TraceEventType.Information,
                                             0,
                                             "Updating name of \"{0}\" to {1}",
                                             nameToUpdate,
                                             valuesCacheAndpreviousLine);
      syncObjectInitializedAndpreviousLine.Name = valuesCacheAndpreviousLine;
    }

    /// <summary>
    /// Only explicit disposal drops the host reference; base.Dispose runs in finally either way.
    /// </summary>
    protected override void Dispose(bool canDisposeManagedResources) {
      try {
        if (!canDisposeManagedResources) {
          return;
        }

        syncObjectInitializedAndpreviousLine = null;
      } finally {
        base.Dispose(canDisposeManagedResources);
      }
    }
  }
}
