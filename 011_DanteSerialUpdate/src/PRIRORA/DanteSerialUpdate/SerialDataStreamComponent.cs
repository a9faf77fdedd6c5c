/*
 * Exposes a device's serial-data parameter as a component whose id and version history derive from
 * the SerialData parameter. LastReceivedSerialData reads the component's last received state. Each
 * change of that state raises an argument-less SerialDataReceived, so listeners read the property
 * to get the bytes.
 */
using System;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;

namespace PRIRORA.DanteSerialUpdate
{
    public sealed class SerialDataStreamComponent : IxsaRioComponent
    {
        #region Constants

        public static readonly ComponentId ComponentId = new ComponentId(ParameterId.SerialData);

        #endregion

        #region Constructor
        
        public SerialDataStreamComponent()
            : base(ComponentId, new VersionedActionHistory(DeviceParameterId.SerialData.GetVersionedActions()))
        {}

        #endregion

        #region Serial Data

        public byte[] LastReceivedSerialData
        {
            get
            {
                byte[] result;
                GetLastReceivedState(out result);
                return result;
            }
        }

        #endregion

        #region Overrides of ConMonDeviceComponent

        protected override bool HandleLastReceivedStateChanged(object state, bool isStateFromBulkStatus)
        {
            // Fires for bulk-status and individual updates alike, since isStateFromBulkStatus is
            // ignored.
            RaiseSerialDataReceived();

            return true;
        }

        #endregion

        #region Serial Data Received Event

        public event EventHandler SerialDataReceived;

        private void RaiseSerialDataReceived()
        {
            SerialDataReceived?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
