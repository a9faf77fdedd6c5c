using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.FileRotate;

using PRIRORA.SolraLor.Labelling;
using System.Diagnostics;

namespace PRIRORA.SolraLor.Snapshotting
{
    /// <summary>
    /// Loads snapshot data into the system, building the pre-configuration at most once per
    /// instance.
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

            // Reuses an earlier pre-configuration if there is one, so a snapshot passed here is
            // ignored once GenerateAspect has run.
            if (this.preconfiguration == null)
            {
                // pre-config from snapshotted data
                GenerateAspect(snapshot);
            }

            // Never reached with a null pre-configuration, because GenerateAspect always sets it
            // first.
            this.preconfiguration.DeployDeployment();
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
