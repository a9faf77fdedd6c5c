using System;
using DanteFacade.ConMon;
using DanteSerialUpdate;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Implementation.Messaging;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// Provides callbacks for parsing serial data.
    /// </summary>
    public abstract class MessageHandler
    {
        /// <summary>
        /// Subscribes to a static event during construction, so every instance stays reachable from
        /// that event and keeps receiving data.
        /// </summary>
        protected MessageHandler()
        {
            InboundSerialDataFilter.DataReceived += OnImportMessageHandler;
        }

        private void OnImportMessageHandler(object sender, SerialDataEventArgs eventArgs)
        {
            HandleReceivedSerialData(eventArgs.DeviceName, eventArgs.Data);
        }

        /// <summary>
        /// Re-raises data from any device; filtering by device name is left to subscribers.
        /// </summary>
        protected void HandleReceivedSerialData(string sourceDeviceName, byte[] bytes)
        {
            RaiseSerialDataReceived(new SerialDataEventArgs(sourceDeviceName, bytes));
        }

        #region Serial Comunications

        /// <returns><c>true</c> if the data was queued for send; else <c>false</c>.</returns>
        protected internal abstract bool SendSerialData(string deviceName, byte[] bytes, uint length);

        /// <summary>
        /// Triggered when serial data is received from a device.
        /// </summary>
        internal event EventHandler<SerialDataEventArgs> SerialDataReceived;

        private void RaiseSerialDataReceived(SerialDataEventArgs eventArgs)
        {
            var eventHandler = this.SerialDataReceived;
            eventHandler?.Invoke(this, eventArgs);
        }

        #endregion
    }
}
