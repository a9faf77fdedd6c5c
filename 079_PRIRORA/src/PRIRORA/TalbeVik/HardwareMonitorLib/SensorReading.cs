/*
 * Carries one reading through the filter stages: sensor type, the levels that judge it, the value
 * and its severity. Only Severity has a public setter. The frame and hysteresis stages build new
 * readings rather than altering their input, while the quieting stage passes its input through
 * unchanged.
 */
using OpenHardwareMonitor.Hardware;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public class SensorReading
	{
		private SensorType m_sensorType;
		private NotificationLevels m_notificationLevels;
		private float m_value;
		private NotificationSeverity m_severity;

		public SensorReading(SensorType sensorType, NotificationLevels notificationLevels, float value, NotificationSeverity severity)
		{
			NotificationLevels = notificationLevels;
			SensorType = sensorType;
			Value = value;
			Severity = severity;
		}

		public SensorType SensorType
		{
			get => m_sensorType;
			private set => m_sensorType = value;
		}

		public NotificationLevels NotificationLevels
		{
			get => m_notificationLevels;
			private set => m_notificationLevels = value;
		}

		public float Value
		{
			get => m_value;
			private set => m_value = value;
		}

		public NotificationSeverity Severity
		{
			get => m_severity;
			set => m_severity = value;
		}
	}
}
