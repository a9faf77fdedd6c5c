/*
 * Converts MeteredDawControlSignalLevel readings into per-segment LED states. SetMeterBarInfo and
 * RefreshAndUpdate refresh the level, and SetNumLit builds a bool array for the segment handler
 * and an overload flag for the overload handler. Output is sent only when lit, peak or overload
 * has changed. Handlers not yet set are skipped.
 */
using System;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Takes a signal level, translates it into values suitable for display on a meter bar, and displays them.
	/// </summary>
	public class DawMeterUpdater
	{
		#region Data Members

		private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("DawMeterUpdater");

		private readonly MeteredDawControlSignalLevel m_meteredLevel = new MeteredDawControlSignalLevel();

		private readonly int m_numSegments;

		private IHandlesSegmentedDawMeterUpdates m_handler;
		private IHandlesMeterOverloadUpdates m_overloadHandler;

		private int m_lit;
		private int m_peak;
		private bool m_overload;
		private bool m_displayOverload = true;
		#endregion
		#region Constructor

		public DawMeterUpdater(int numSegments)
		{
			m_numSegments = numSegments;
		}

		#endregion
		#region Interface

		public void SetDawMeterUpdateHandler(IHandlesSegmentedDawMeterUpdates handler)
		{
			m_handler = handler;
		}
		public void SetOverloadHandler(IHandlesMeterOverloadUpdates handler)
		{
			m_overloadHandler = handler;
		}
		/// <summary>
		/// Null info is stored, and the method returns without refreshing. Any exception is traced
		/// and then rethrown to the caller.
		/// </summary>
		public void SetMeterBarInfo(SingleMeterBarInfo meterBarInfo)
		{
			try
			{
				m_meteredLevel.MeterInfo = meterBarInfo;

				if(m_meteredLevel.MeterInfo == null)
				{
					return;
				}
				RefreshAndUpdate();
			}
			catch (Exception ex)
			{
                s_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "SetMeterBarInfo threw {0}", ex);
				throw;
			}
		}

		/// <summary>
		/// The new value takes effect only at the next send, which needs a change in lit, peak or
		/// overload.
		/// </summary>
		public void SetDisplayOverload(bool displayOverload)
		{
			m_displayOverload = displayOverload;
		}
		public void RefreshAndUpdate()
		{
			m_meteredLevel.Refresh();
			UpdateDawMeter();
		}

		#endregion
		#region Implementation

		private void UpdateDawMeter()
		{
			SetNumLit(
				m_meteredLevel.SignalSegment,
				m_meteredLevel.PeakSegment,
				m_meteredLevel.IsOverloaded);
		}

		/// <summary>
		/// Out-of-range counts are ignored and the last state is kept. Example with 10 segments,
		/// lit 3 and peak 7: indices 9, 8 and 7 are lit, because segments fill from the end of the
		/// array; the peak lights index 3 (10 - 7); overload lights index 0.
		/// </summary>
		private void SetNumLit(int lit, int peak, bool overload)
		{
			if (lit < 0 || lit > m_numSegments || peak < 0 || peak > m_numSegments)
			{
				return;
			}

			if ((lit != m_lit) || (peak != m_peak) || (overload != m_overload))
			{
				var litArray = new bool[m_numSegments];
				int countdown = m_numSegments - 1;
				for (int i = 0; i < m_numSegments; i++)
				{
					litArray[countdown] = (i < lit);
					countdown--;
				}

				if (peak > 0)
				{
					litArray[m_numSegments - peak] = true;
				}

				if (overload)
				{
					litArray[0] = true;
				}

				if (m_handler != null)
				{
					m_handler.UpdateSegmentLedStates(litArray);
				}

				m_lit = lit;
				m_peak = peak;

				if (m_overloadHandler != null)
				{
					// Overload is reported only when showing it is allowed. m_overload still
					// records the true state.
					m_overloadHandler.UpdateOverloadState(overload && m_displayOverload);
				}

				m_overload = overload;
			}
		}
		#endregion
	}
}
