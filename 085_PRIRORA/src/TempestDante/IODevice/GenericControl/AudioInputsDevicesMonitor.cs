/*
 * Tracks device controllers on the AudioInputs regularity and exposes the indices they control
 * through IReportsAllocatedIndices. After each controller connects or disconnects, it raises
 * AllocatedIndicesChanged so listeners can read AllocatedIndices again. The constructor also
 * creates a DeviceRangeIndicesMonitor for the same regularity and passes it this instance.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice.GenericControl {
    /// <summary>
    /// Collection that monitors connections to the specified devices, and their ranges and groups
    /// </summary>
    internal sealed class AudioInputsDevicesMonitor : DevicesMonitor, IReportsAllocatedIndices {

        /// <summary>
        /// Holds the same regularity that the constructor passes to the base class and to the
        /// range-indices monitor.
        /// </summary>
        public const AssignerRegularity Regularity = AssignerRegularity.AudioInputs;

        public AudioInputsDevicesMonitor() : base(DevicesHost.Instance, AssignerRegularity.AudioInputs) {
            // The range-indices monitor is given this instance and is not stored in a field.
            new DeviceRangeIndicesMonitor(AssignerRegularity.AudioInputs, this);
        }

        protected override void HandleControllerConnected(DeviceDriverBase deviceDriver) {
            // The base handling runs before the event is raised, so listeners see the state after
            // the base has processed the connection.
            base.HandleControllerConnected(deviceDriver);
            RaiseAllocatedIndicesChanged();
        }

        protected override void HandleControllerDisconnected(DeviceDriverBase deviceDriver) {
            base.HandleControllerDisconnected(deviceDriver);
            RaiseAllocatedIndicesChanged();
        }

        /// <summary>
        /// ToArray returns a new array on every read, so callers get a snapshot that later
        /// connections do not alter.
        /// </summary>
        int[] IReportsAllocatedIndices.AllocatedIndices => ControlledIndices.ToArray();

        public event EventHandler AllocatedIndicesChanged;

        /// <summary>
        /// If no handlers are subscribed, the null-conditional call does nothing.
        /// </summary>
        private void RaiseAllocatedIndicesChanged() => AllocatedIndicesChanged?.Invoke(this, EventArgs.Empty);
    }


}
