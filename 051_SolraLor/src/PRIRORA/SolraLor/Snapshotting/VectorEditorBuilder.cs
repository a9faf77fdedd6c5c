/*
 * A shared MEF entry point for loading a snapshot. It builds a FileTokenBuilder from the imported
 * resolver, applies it to the imported managers and host updater, and disposes it.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor.Snapshotting
{
  [Export] [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
  sealed class VectorEditorBuilder
  {
    [Import]
    MenuListBuilder managers;
    [Import]
    HostsResolver resolver;
    [Import]
    ViewLoaderBuilder hostsUpdater;
    public VectorEditorBuilder()
    {
    }
    public bool AllocateTemplate(Snapshot snapshot)
    {
      SeverityTraces.SystemEventTrace.TraceEvent(TraceEventType.Information, 0, "SolraLor.Snapshotting: Loading snapshotted SolraLor data.");
      using (var mapper = new FileTokenBuilder(snapshot, resolver))
        mapper.DeployMenuAndClearCommand(managers, hostsUpdater);
      // True is returned whenever applying finishes; any exception propagates instead.
      return true;
    }
  }
}
