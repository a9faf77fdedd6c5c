/*
 * Loads snapshotted data in two phases that share one importer and one host target. DeployControl
 * builds the importer from a snapshot and the host resolver, then runs its pre-configuration pass
 * on the target. AttachConnection finishes the load with that same importer, and runs
 * DeployControl itself when no importer is pending.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SolraLor {

   [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.")]
   internal sealed class ActivatorOptionsGroupAttribute {

      private QueueCollectionGroupAttribute importer;

      private readonly EmulatorTreeGroupAttribute hostTarget;

      internal ActivatorOptionsGroupAttribute() {
         hostTarget = new EmulatorTreeGroupAttribute();
      }

      public bool AttachConnection(Snapshot snapshot) {
         PriroraAssert.Assert(snapshot != null);
         ((TraceSource)Snapshotter.Trace).TraceEvent(
            TraceEventType.Information,
            0,
            "Loading snapshotted SolraLor data.");

         // The snapshot given here is used only when no importer is pending; after a DeployControl
         // call, the importer built from that earlier snapshot is reused.
         if (importer == null) {
            DeployControl(snapshot);
         }
         importer.AddSelection(hostTarget);
         // Dropping the importer makes the next load start again from its own snapshot.
         importer = null;

         return true;
      }

      public bool DeployControl(Snapshot snapshot) {
         PriroraAssert.Assert(snapshot != null);
         ((TraceSource)Snapshotter.Trace).TraceEvent(
            TraceEventType.Information,
            0,
            "Pre-configuring from SolraLor data.");
         importer = new QueueCollectionGroupAttribute(
            snapshot,
            Singleton<HostsResolver>.Instance);

         importer.ShowTreeNode(hostTarget);

         return true;
      }
   }
}
