/*
 * Tracks for one routing device only whether an Rx channel error message has arrived and how many
 * times ValidateStatus has been called; the message is traced at verbose level but not kept.
 * UpdateStatus sets the received flag and raises StatusChanged on every call, even when the flag
 * was already set, while InvalidateStatus clears it without raising anything.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceRxChannelRxErrorHandler
		: IDeviceStatusHandler
	{
		private readonly RoutingDevice m_parentDevice;
		private readonly TraceSource m_traceSource;
		/// <summary>
		/// Incremented only by ValidateStatus; nothing in this class resets it.
		/// </summary>
		private int m_statusQueryAttempts;
		private bool m_isStatusValid;
        
		internal DeviceRxChannelRxErrorHandler(RoutingDevice parentDevice, TraceSource traceSource)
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

		internal void UpdateStatus(RxChannelRxErrorMessage status)
		{
			// The switch check avoids formatting the text and building the message description
			// when verbose tracing is off.
			if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0,
					String.Format("DeviceRxChannelRxErrorHandler UpdateStatus for {0}", m_parentDevice));
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, status.Description());
			}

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
			StatusQueryAttempts = StatusQueryAttempts + 1;
		}

		public void Dispose()
		{
		}
	}
}
