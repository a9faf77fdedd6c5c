/*
 * Writes each reading that survives its filters to a trace source, choosing the trace event type
 * from the reading's severity. The text is the severity's message followed by the value in its
 * sensor-type format. Readings with any other severity produce nothing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public class LogHardwareHealthNotifier : HardwareHealthNotifier
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LogHardwareHealthNotifier", SourceLevels.Information);

		private readonly NotificationStrings m_messages;

		public LogHardwareHealthNotifier(List<NotificationFilter> filters, NotificationStrings messages)
			: base(filters)
		{
			m_messages = messages;
		}

		protected override void Notify(SensorReading sensorReading)
		{
			float value = sensorReading.Value;
			SensorValueFormats sensorValueFormats = new SensorValueFormats();
			string valueOrDefault = sensorValueFormats.GetValueOrDefault(sensorReading.SensorType);
			NotificationSeverity severity = sensorReading.Severity;
			switch (severity)
			{
				case NotificationSeverity.Normal:
					// The message is concatenated into the format string, so it must not contain
					// braces. For example, an 82.3 Warning from the CPU reader logs 'FPP
					// temperature is high: 82.30C'.
					s_trace.TraceEvent(TraceEventType.Information, 0, string.Format(m_messages[severity] + ": " + valueOrDefault, value));
					break;
				case NotificationSeverity.Warning:
					s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format(m_messages[severity] + ": " + valueOrDefault, value));
					break;
				case NotificationSeverity.Error:
					s_trace.TraceEvent(TraceEventType.Error, 0, string.Format(m_messages[severity] + ": " + valueOrDefault, value));
					break;
				default:
					return;
			}
			return;
		}
	}
}
