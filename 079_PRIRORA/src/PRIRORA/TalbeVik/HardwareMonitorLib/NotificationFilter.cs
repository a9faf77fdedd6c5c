/*
 * Defines stateful stages that a reading passes through before a notifier acts on it. Each stage
 * returns the reading to pass on, possibly rewritten, or null to stop it. The frame stage buffers
 * readings until a frame end and emits one aggregate. The hysteresis stage replaces the severity
 * with a sticky state, and the quieting stage suppresses repeats. Each concrete stage keeps its
 * state per instance, so each stream of readings needs its own instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpenHardwareMonitor.Hardware;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public abstract class NotificationFilter
	{
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NotificationFilter");
		/// <summary>
		/// frameEnd marks the last reading of a frame; only the frame stage looks at it.
		/// </summary>
		public abstract SensorReading InputValue(bool frameEnd, SensorReading sensorReading);
	}

	public class FrameNotificationFilter : NotificationFilter
	{
		private readonly FrameOperation m_operation;
		private readonly List<SensorReading> m_frame = new List<SensorReading>();
		private readonly object m_lockObject = new object();

		public FrameNotificationFilter(FrameOperation operation)
		{
			m_operation = operation;
		}

		public override SensorReading InputValue(bool frameEnd, SensorReading sensorReading)
		{
			// A null input is not buffered. If it arrives on the frame-end call, the frame stays
			// open until the next frame end.
			if (sensorReading == null)
				return null;
			lock (m_lockObject)
			{
				m_frame.Add(sensorReading);
				if (!frameEnd)
					return null;

				// An inconsistent frame is discarded whole rather than partly aggregated.
				SensorType sensorType = m_frame.First().SensorType;
				if (m_frame.Any(o => o.SensorType != sensorType))
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Invalid frame: inconsistent SensorTypes");
					m_frame.Clear();
					return null;
				}
				NotificationLevels notificationLevels = m_frame.First().NotificationLevels;
				// Levels are compared by reference, so all readings in a frame must share the same
				// levels object.
				if (m_frame.Any(o => o.NotificationLevels != notificationLevels))
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Invalid frame: inconsistent NotificationLevels");
					m_frame.Clear();
					return null;
				}

				float sensorValue;
				switch (m_operation)
				{
					case FrameOperation.Min:
						// The frame is never empty here because the current reading was just
						// added. Mean example: 1200, 1300 and 1100 give 3600 / 3 = 1200.
						sensorValue = m_frame.Min(o => o.Value);
						break;
					case FrameOperation.Max:
						sensorValue = m_frame.Max(o => o.Value);
						break;
					case FrameOperation.Mean:
						sensorValue = (m_frame.Sum(o => o.Value) / m_frame.Count);
						break;
					default:
						throw new InvalidOperationException(string.Format("The FrameOperation {0} is not supported", m_operation));
				}
				m_frame.Clear();

				// Severity is recomputed from the aggregate, since no single input's severity
				// applies to it.
				NotificationSeverity severity = notificationLevels.Severity(sensorValue);

				return new SensorReading(sensorType, notificationLevels, sensorValue, severity);
			}
		}
	}

	public class HysteresisNotificationFilter : NotificationFilter
	{
		/// <summary>
		/// Severity emitted for the previous reading; it starts as the default value of
		/// NotificationSeverity.
		/// </summary>
		private NotificationSeverity m_severity;
		private float m_hysteresisFactor;

		public HysteresisNotificationFilter(float hysteresisFactor = 0.2f)
		{
			m_hysteresisFactor = hysteresisFactor;
		}

		public override SensorReading InputValue(bool frameEnd, SensorReading sensorReading)
		{
			if (sensorReading == null)
				return null;

			SensorType sensorType = sensorReading.SensorType;
			NotificationLevels notificationLevels = sensorReading.NotificationLevels;
			float value = sensorReading.Value;
			// The previous state decides which thresholds apply, so the incoming severity is
			// replaced.
			m_severity = notificationLevels.SeverityHysteresis(value, m_severity, m_hysteresisFactor);

			return new SensorReading(sensorType, notificationLevels, value, m_severity);
		}
	}

	public class QuietingNotificationFilter : NotificationFilter
	{
		private readonly int m_notificationIntervalMSeconds;
		private NotificationSeverity m_severity;
		/// <summary>
		/// Environment.TickCount of the last reading let through.
		/// </summary>
		private int m_lastStatusAsserted;

		public QuietingNotificationFilter(int intervalNumSeconds = 180)
		{
			m_notificationIntervalMSeconds = intervalNumSeconds * 1000;
		}

		public override SensorReading InputValue(bool frameEnd, SensorReading sensorReading)
		{
			if (sensorReading == null)
				return null;
			int tickCount = Environment.TickCount;

			// A reading is suppressed only when its severity is unchanged and either the interval
			// has not passed or the state is Normal. An unchanged Warning or Error is repeated
			// once per interval, an unchanged Normal never is, and any change passes at once. With
			// the default 180 s, a seven-minute Warning passes at its start, then about 3 and 6
			// minutes later.
			if (sensorReading.Severity == m_severity)
				if (tickCount - m_lastStatusAsserted < m_notificationIntervalMSeconds || sensorReading.Severity <= NotificationSeverity.Normal)
					return null;

			m_lastStatusAsserted = tickCount;
			m_severity = sensorReading.Severity;

			return sensorReading;
		}
	}
}
