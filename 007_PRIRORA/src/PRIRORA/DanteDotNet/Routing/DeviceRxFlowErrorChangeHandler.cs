/*
 * Records that an Rx flow error change was signalled for a routing device, with no payload to
 * store. UpdateStatus takes no arguments; it traces, sets the received flag and raises
 * StatusChanged on each call. InvalidateStatus clears the flag without an event, and
 * ValidateStatus only increments the attempt counter.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceRxFlowErrorChangeHandler
		: IDeviceStatusHandler
	{
		private readonly RoutingDevice m_parentDevice;
		private readonly TraceSource m_traceSource;
		private int m_statusQueryAttempts;
		private bool m_isStatusValid;
        
		internal DeviceRxFlowErrorChangeHandler(RoutingDevice parentDevice, TraceSource traceSource)
		{
			m_parentDevice = parentDevice;
			m_traceSource = traceSource;
		}
        
		private RoutingDevice ParentDevice
		{
			get { return m_parentDevice; }
		}

		private TraceSource TraceSource
		{
			get { return m_traceSource; }
		}

		public int StatusQueryAttempts
		{
			get { return m_statusQueryAttempts; }
			private set { m_statusQueryAttempts = value; }
		}

		public bool HasReceivedStatus
		{
			get { return m_isStatusValid; }
			private set { m_isStatusValid = value; }
		}

        public event EventHandler StatusChanged;

		internal void UpdateStatus()
		{
			// The parent device appears in the text through its ToString, formatted here on every
			// call.
			TraceSource.TraceEvent(TraceEventType.Verbose, 0,
				String.Format("DeviceRxFlowErrorChangeHandler UpdateStatus for {0}", m_parentDevice));

			// Set before the event is raised so handlers read HasReceivedStatus as true.
			HasReceivedStatus = true;
			OnStatusChanged();
		}

		protected virtual void OnStatusChanged()
		{
			StatusChanged?.Invoke(this, EventArgs.Empty);
		}

		public void InvalidateStatus()
		{
			HasReceivedStatus = false;
		}

		public void ValidateStatus()
		{
			// The counter only grows; nothing in this class reads it apart from the public getter,
			// and nothing resets it.
			StatusQueryAttempts = StatusQueryAttempts + 1;
		}

		public void Dispose()
		{
		}
	}
}
