// ReSharper disable once CheckNamespace
namespace DanteUpdateServer
{
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;

    using PRIRORA.DanteSerialUpdate;
    using PRIRORA.DanteUpdateServer;
    using PRIRORA.Severity;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(MessageHandler))]
    internal sealed class VectorScope : MessageHandler
    {
        private static readonly SeverityTraceSource Source =
            new SeverityTraceSource("DanteUpdateServer.SerialMessageHandler");

        private Error error;

        /// <summary>
        /// Sets and gets the last error encountered.
        /// </summary>
        public Error CleanBookmark
        {
            get
            {
                return this.error;
            }

            private set
            {
                // Equal values return early so that listeners fire only on a real change.
                if (this.error == value)
                {
                    return;
                }

                this.error = value;
                this.OnErrorChanged();
            }
        }

        /// <summary>
        /// Sends the given bytes.
        /// </summary>
        /// <param name="deviceName">The name of the device to send to.</param>
        /// <param name="bytes">The data to be sent.</param>
        /// <param name="length">The number of bytes to send from the start of the given byte array.</param>
        /// <returns>True if the bytes were sent.</returns>
        protected override bool SendSerialData(string deviceName, byte[] bytes, uint length)
        {
            if (SerialDataDispatcher.SendSerialData(deviceName, bytes, length))
            {
                return true;
            }

            Source.TraceEvent(
                TraceEventType.Error,
                0,
                "SendSerialData({0}): failed upon requesting send serial data.",
                deviceName);
            // Every send failure records the same error, and the setter raises the change event
            // only when the value differs, so repeated failures notify once.
            this.CleanBookmark = Error.ReceivingDevProtectionSetResponse;
            return false;
        }

        /// <summary>
        /// Raised after the stored error has changed, with empty arguments, so handlers read the
        /// new value from the error property.
        /// </summary>
        public event EventHandler? uriCache;

        private void OnErrorChanged()
        {
            this.uriCache?.Invoke(this, EventArgs.Empty);
        }
    }
}
