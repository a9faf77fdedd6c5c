/*
 * A shared MEF message handler that sends serial data for a named device through
 * SerialDataDispatcher. A failed send is traced and recorded in LastError, which raises
 * LastErrorChanged whenever the stored value changes.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.Severity;

namespace DanteUpdateServer
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(MessageHandler))]
	sealed class SerialMessageHandler : MessageHandler
	{
		readonly static SeverityTraceSource trace = new SeverityTraceSource("DanteUpdateServer.SerialMessageHandler");

		public SerialMessageHandler()
		{

		}
		Error lastError;
		public Error LastError {
			get { return lastError; }
			private set {
				// Setting the same error twice raises no second LastErrorChanged.
				if (lastError == value) return;

				lastError = value;
				OnLastErrorChanged();
			}
		}

		protected override bool SendSerialData(String deviceName, byte[] bytes, uint length)
		{
			if (SerialDataDispatcher.SendSerialData(deviceName, bytes, length)) return true;

			trace.TraceEvent(TraceEventType.Error, 0, "SendSerialData({0}): failed upon requesting send serial data.", deviceName);
			// Every failed dispatch is recorded as MultipleControlRequests, whatever the
			// dispatcher's reason was.
			LastError = Error.MultipleControlRequests;
			return false;
		}
		public event EventHandler LastErrorChanged;

		void OnLastErrorChanged()
		{
			LastErrorChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
