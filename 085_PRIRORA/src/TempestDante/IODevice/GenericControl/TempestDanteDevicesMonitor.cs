/*
 * Monitors remote IO devices from the devices host singleton at PerRemoteIODevice regularity and
 * reports which indices are allocated. Each controller connect or disconnect is handled by the
 * base first; AllocatedIndicesChanged is raised afterwards, so listeners read an updated
 * ControlledIndices.
 */
using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice.GenericControl
{
    sealed class TempestDanteDevicesMonitor : DevicesMonitor, IReportsAllocatedIndices
    {
        public const AssignerRegularity DeviceRegularity = AssignerRegularity.PerRemoteIODevice;

        public TempestDanteDevicesMonitor()
            : base(DanteDevicesHost.Instance, DeviceRegularity)
        {
            // The indices monitor is built with this instance and is not stored here.
            new DeviceRangeIndicesMonitor(DeviceRegularity, this);
        }

        protected override void HandleControllerConnected(DeviceDriverBase deviceDriver)
        {
            base.HandleControllerConnected(deviceDriver);
            RaiseAllocatedIndicesChanged();
        }

        protected override void HandleControllerDisconnected(DeviceDriverBase deviceDriver)
        {
            base.HandleControllerDisconnected(deviceDriver);
            RaiseAllocatedIndicesChanged();
        }

        /// <summary>
        /// Each read returns a new array copy.
        /// </summary>
        int[] IReportsAllocatedIndices.AllocatedIndices { get { return ControlledIndices.ToArray(); } }

        public event EventHandler AllocatedIndicesChanged;

        private void RaiseAllocatedIndicesChanged()
        {
            EventHandler handler = AllocatedIndicesChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
