using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

using PRIRORA.SolraLor.Labelling;
using System.Diagnostics;

namespace PRIRORA.SolraLor.Snapshotting
{
    /// <summary>
    /// Loads snapshot data into the system, using a pre-configuration for at most one load.
    /// </summary>
    internal sealed class EmulatorScope
    {
        private DriveList preconfiguration;

        public EmulatorScope()
        {
            // empty
        }


        public bool JoinPane(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

            // Uses an earlier pre-configuration if there is one, so a snapshot passed here is
            // ignored when GenerateAspect has run before this call.
            if (this.preconfiguration == null)
            {
                // pre-config from snapshotted data
                GenerateAspect(snapshot);
            }

            // Never reached with a null pre-configuration, because GenerateAspect always sets it
            // first.
            this.preconfiguration.DeployDeployment();
            this.preconfiguration = null;
            return true;
        }


        public bool GenerateAspect(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            this.preconfiguration = new DriveList(snapshot, Singleton<HostsResolver>.Instance);
            this.preconfiguration.BatchBuildServer();
            return true;
        }
    }
}
