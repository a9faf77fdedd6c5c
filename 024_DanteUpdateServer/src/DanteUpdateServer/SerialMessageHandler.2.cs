/*
 * Sends serial bytes for the MessageHandler base through SerialDataDispatcher and records
 * failures. A rejected send is traced and sets LastError to RequestRejectedByLocalClient.
 * LastErrorChanged fires only when LastError actually changes, so repeated identical failures
 * raise it just once.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.Severity;

namespace DanteUpdateServer
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(MessageHandler))]
    [Export]
    internal sealed class SerialMessageHandler : MessageHandler
    {
        private Error lastError;

        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource(
            "DanteUpdateServer.SerialMessageHandler");

        public Error LastError
        {
            get => lastError;
            private set
            {
                // Equal values return here without raising the event, so subscribers hear of
                // changes, not of every assignment.
                if (lastError == value)
                {
                    return;
                }

                lastError = value;
                OnLastErrorChanged();
            }
        }

        protected override bool SendSerialData(string deviceName, byte[] bytes, uint length)
        {
            if (SerialDataDispatcher.SendSerialData(deviceName, bytes, length))
            {
                return true;
            }

            Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error,
                0,
                "SendSerialData({0}): failed upon requesting send serial data.",
                deviceName);
            LastError = Error.RequestRejectedByLocalClient;
            return false;
        }

        public event EventHandler LastErrorChanged;

        private void OnLastErrorChanged()
        {
            LastErrorChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
