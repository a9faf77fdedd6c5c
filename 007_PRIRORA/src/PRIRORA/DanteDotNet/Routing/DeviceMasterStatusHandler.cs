/*
 * Tracks for one routing device only whether a master-status message has arrived and how many
 * times ValidateStatus has been called; the status content is traced, not stored. UpdateStatus
 * marks status as received and raises StatusChanged on every call, InvalidateStatus clears the
 * flag without raising the event, and nothing here sends queries.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.Routing
{
    public class DeviceMasterStatusHandler
		: IDeviceStatusHandler
	{
		private readonly RoutingDevice m_parentDevice;
		private readonly TraceSource m_traceSource;
		/// <summary>
		/// Counts ValidateStatus calls; nothing in this class resets it.
		/// </summary>
		private int m_statusQueryAttempts;
		private bool m_isStatusValid;
        
		internal DeviceMasterStatusHandler(RoutingDevice parentDevice, TraceSource traceSource)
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

		internal void UpdateStatus(MasterStatus status)
		{
			// The switch check avoids formatting the text and building the status description when
			// verbose tracing is off.
			if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0,
					String.Format("DeviceMasterStatusHandler UpdateStatus for {0}", m_parentDevice));
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, status.Description());
			}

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
