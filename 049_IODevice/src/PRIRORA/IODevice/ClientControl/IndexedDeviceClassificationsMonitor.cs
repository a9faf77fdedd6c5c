/*
 * Keeps one classification control for each allocated device index and reports control values as
 * events keyed by a zero-based index. An index-allocation monitor drives it. When the allocated
 * indices change, controls are created as needed and bound to their function at the server
 * location, while stored controls whose index is gone are bound to no function. When that monitor
 * signals a prepared control, every stored control is dropped and its index is reported as None.
 * Controls are stored under the index plus one, and all dictionary work runs under one lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.IODevice.ClientControl
{
    /// <summary>
    /// Provides means to bind PRIRORA.NetworkType.IODevice.Classification to indexes.
    /// </summary>
    public abstract class IndexedDeviceClassificationsMonitor
    {
        private readonly AssignerRegularity deviceRegularity;

        private readonly AssignerFunctionLocation serverLocation;

        private readonly DeviceIndexAllocationsMonitor indexAllocationsMonitor;

        public event EventHandler<IndexedDeviceClassificationEventArgs> ClassificationAtIndexChanged;

        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("IndexedDeviceClassificationsMonitor");

        private readonly object syncRoot = new object();

        /// <summary>
        /// Keys are regular indices, one above the zero-based indices used by the allocation
        /// monitor and in events; for example, allocated index 0 is stored under key 1 and reported
        /// back as index 0.
        /// </summary>
        private readonly Dictionary<int, DeviceClassificationAssignerControl> controlsByIndex =
            new Dictionary<int, DeviceClassificationAssignerControl>();

        protected IndexedDeviceClassificationsMonitor(
            AssignerRegularity deviceRegularity,
            AssignerFunctionLocation serverLocation)
        {
            this.deviceRegularity = deviceRegularity;

            this.serverLocation = serverLocation;

            indexAllocationsMonitor = new DeviceIndexAllocationsMonitor(
                deviceRegularity,
                this.serverLocation);

            indexAllocationsMonitor.AllocatedIndicesChanged += OnIndicesChanaged;

            indexAllocationsMonitor.ControlPrepared += OnPreparationCompleted;

            // Binds controls for the indices already allocated at construction; later changes
            // arrive through the handler attached above.
            ResetAssignments();

            // The monitor registers with the shared container only after its first set of controls
            // is bound.
            ClassificationHandlerContainer.Instance.AttachMonitor(this);
        }

        private void OnIndicesChanaged(object sender, EventArgs e)
        {
            ResetAssignments();
        }

        private void OnPreparationCompleted(object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                PurgeControlAssignments();
            }
        }

        private void ResetAssignments()
        {
            lock (syncRoot)
            {
                AssignControls();
            }
        }

        private void AssignControls()
        {
            // For indices that we have a control, assign control to "this":

            var allocatedControls = indexAllocationsMonitor.AllocatedIndices
                .Select<int,DeviceClassificationAssignerControl>(GetOrCreateControl)
                .ToArray();

            foreach (var control in allocatedControls)
            {
                control.AssignToCorrespondingFunction(serverLocation);
            }

            // Assign "NoFunction" bindings for other controls:

            foreach (var control in controlsByIndex.Values.Except(allocatedControls))
            {
                // Nothing is removed here, so a deallocated index keeps its control, bound to no
                // function, and reuses it if allocated again; only a purge empties the dictionary.
                control.AssignToNoFunction(serverLocation);
            }
        }

        private void PurgeControlAssignments()
        {
            traceSource.TraceEvent(
                TraceEventType.Verbose,
                0,
                "PurgeDeviceClassificationControlAssignments[Start]");

            foreach (var entry in controlsByIndex)
            {
                traceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "PurgeDeviceClassificationControlAssignments: {0}",
                    entry.Key - 1);

                // Detaching first keeps anything the control raises from now on, including during
                // PrepareForDestroy, from reaching OnControlValueChanged.
                entry.Value.ValueChanged -= OnControlValueChanged;

                // Listeners hear that each index lost its classification before its control is
                // destroyed; key 1 is reported as index 0.
                OnClassificationAtIndexChanged(
                    new IndexedDeviceClassificationEventArgs(
                        NetworkTypes.IODevice.Classification.None,
                        entry.Key - 1));

                entry.Value.PrepareForDestroy();
            }

            // After clearing, the next ResetAssignments creates fresh controls for every allocated
            // index.
            controlsByIndex.Clear();

            traceSource.TraceEvent(
                TraceEventType.Verbose,
                0,
                "PurgeDeviceClassificationControlAssignments[End]");
        }

        private DeviceClassificationAssignerControl GetOrCreateControl(int index)
        {
            var regularIndex = index + 1;

            // An existing control is reused; otherwise CreateControl builds one, subscribes to it
            // and stores it.
            return !controlsByIndex.TryGetValue(regularIndex, out var classificationAssignerControl)
                ? CreateControl(regularIndex)
                : classificationAssignerControl;
        }

        private DeviceClassificationAssignerControl CreateControl(int regularIndex)
        {
            var item = new DeviceClassificationAssignerControl(deviceRegularity, regularIndex);

            // This subscription is removed only during a purge.
            item.ValueChanged += OnControlValueChanged;

            controlsByIndex[regularIndex] = item;

            return item;
        }

        private void OnControlValueChanged(object sender, EventArgs e)
        {
            traceSource.TraceEvent(
                TraceEventType.Verbose,
                0,
                "DeviceClassificationAssignerControl_ValueChanged: {0}",
                e);

            lock (syncRoot)
            {
                var classificationAssignerControl =
                    sender as DeviceClassificationAssignerControl;

                // A change is reported only while the sender is the control stored under its own
                // regular index, so a control that is no longer the stored one is ignored.
                if (!ReferenceEquals(
                        controlsByIndex[classificationAssignerControl.Id.Regular],
                        classificationAssignerControl))
                {
                    return;
                }

                traceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "DeviceClassificationAssignerControl_ValueChanged: {0}, {1}",
                    classificationAssignerControl.Value,
                    classificationAssignerControl.Id.Regular - 1);

                // Converts back to zero-based, so Regular 3 is reported as index 2; listeners run
                // while syncRoot is held.
                OnClassificationAtIndexChanged(
                    new IndexedDeviceClassificationEventArgs(
                        classificationAssignerControl.Value,
                        classificationAssignerControl.Id.Regular - 1));
            }
        }

        private void OnClassificationAtIndexChanged(IndexedDeviceClassificationEventArgs e)
        {
            // The null check makes raising a no-op when nothing is subscribed; handlers run
            // synchronously on the raising thread.
            ClassificationAtIndexChanged?.Invoke(this, e);
        }
    }
}
