/*
 * Tracks which device indices are allocated for one regularity. It does this by binding an
 * auto-event control to a function named after the regularity at a server location. Display events
 * that carry an int list replace the allocated set. Prepare events empty the set and then raise
 * ControlPrepared. AllocatedIndicesChanged fires only when the set actually differs, and every
 * read returns a copy taken under the lock.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Linq;

namespace PRIRORA.IODevice.ClientControl
{
    public sealed class DeviceIndexAllocationsMonitor
    {
        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("DeviceIndexAllocationsMonitor");

        private readonly AssignerRegularity deviceRegularity;

        /// <summary>
        /// Builds a new id on each access. The name comes from the regularity enum's text, with
        /// PerRemoteIODevice regularity and regular and index both 0, matching the control built in
        /// AssignControl.
        /// </summary>
        private FunctionId DeviceFunctionId => new FunctionId(deviceRegularity.ToString(), AssignerRegularity.PerRemoteIODevice, 0, 0);
        private readonly object indicesLock = new object();
        /// <summary>
        /// Starts empty rather than null, so reads and comparisons need no null check.
        /// </summary>
        private int[] allocatedIndices = new int[0];

        public DeviceIndexAllocationsMonitor(AssignerRegularity deviceRegularity, AssignerFunctionLocation serverLocation)
        {
            this.deviceRegularity = deviceRegularity;
            AssignControl(serverLocation);
        }

        private void AssignControl(AssignerFunctionLocation serverLocation)
        {
            AutoEventAssignerControl control = new AutoEventAssignerControl(deviceRegularity.ToString(), AssignerRegularity.PerRemoteIODevice, 0, 0);
            // The handlers are attached before AssignById, so they are in place for whatever the
            // assigner delivers from then on.
            control.DisplayChanged += OnDisplayChanged;
            control.PrepareChanged += OnPrepareChanged;
            Assigner.TheAssigner.AssignById(control, DeviceFunctionId, serverLocation);
        }

        public int[] AllocatedIndices
        {
            get
            {
                lock(indicesLock)
                    return allocatedIndices.ToArray();
            }
            private set
            {
                lock(indicesLock)
                {
                    // A same-length set whose elements are all already allocated counts as
                    // unchanged. For example, [1,2,3] followed by [3,1,2] raises no event, but
                    // [1,2,4] replaces the set because 4 is not allocated.
                    if(value.Length == allocatedIndices.Length && value.All(IsAllocated))
                        return;
                    allocatedIndices = value;
                }
                // The event is raised after the lock is released, so subscribers do not run while
                // it is held.
                OnAllocatedIndicesChanged();
            }
        }

        public event EventHandler AllocatedIndicesChanged;

        private void OnAllocatedIndicesChanged()
        {
            EventHandler invocationList = AllocatedIndicesChanged;
            invocationList?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ControlPrepared;

        private void OnControlPrepared()
        {
            EventHandler invocationList = ControlPrepared;
            invocationList?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisplayChanged(object sender, ValueEventArgs e)
        {
            traceSource.TraceEvent(
                                            System.Diagnostics.TraceEventType.Verbose,
                                            0, "New DisplayData: {0}", e);
            IntListValueEventArgs intListArgs = e as IntListValueEventArgs;
            if(intListArgs == null)
            {
                traceSource.TraceEvent(
                                            System.Diagnostics.TraceEventType.Warning,
                                            0, "Unexpected event args: {0}", e);
                return;
            }
            // The guard avoids building the display string unless verbose tracing is on.
            if(traceSource.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
                traceSource.TraceEvent(
                                            System.Diagnostics.TraceEventType.Verbose,
                                             0, "DisplayData: {0}", intListArgs.ToDisplayString());
            var res = intListArgs.IntListValue;
            // A null list is treated as no allocations.
            AllocatedIndices = res != null? res.ToArray() : new int[0];
        }

        private void OnPrepareChanged(object sender, PrepareEventArgs e)
        {
            traceSource.TraceEvent(
                                            System.Diagnostics.TraceEventType.Verbose,
                                            0, "New PrepareData: {0}", e);
            // The set is cleared before ControlPrepared is raised, so subscribers see it empty.
            AllocatedIndices = new int[0];
            OnControlPrepared();
        }

        /// <summary>
        /// Performs a linear search over the current array and is only called under the lock from
        /// the setter.
        /// </summary>
        private bool IsAllocated(int index) => allocatedIndices.Contains(index);
    }
}
