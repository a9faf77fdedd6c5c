/*
 * Device component keyed by a ComponentId built from ParameterId.Serial, with an action history
 * taken from the Identify parameter's versioned actions. Each state change reported by the base
 * class raises StateChanged and is accepted by returning true.
 */
using System;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;

namespace DanteUpdateServer
{
    internal sealed class ProtectModeComponent : IxsaRioComponent
    {
        public ProtectModeComponent()
            : base(ComponentId, new VersionedActionHistory(DeviceParameterId.Identify.GetVersionedActions()))
        {
        }

        public static readonly ComponentId ComponentId = new ComponentId(ParameterId.Serial);

        protected override bool HandleLastReceivedStateChanged(object state, bool isStateFromBulkStatus)
        {
            OnStateChanged();
            return true;
        }

        public event EventHandler StateChanged;

        private void OnStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
