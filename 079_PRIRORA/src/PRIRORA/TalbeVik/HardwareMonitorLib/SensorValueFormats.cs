/*
 * Holds a composite format string per sensor type for printing a value with its unit. A type
 * without an entry falls back to the bare "{0}". For example, a fan value of 1234.6 formats as
 * 1235RPM.
 */
using System.Collections.Generic;
using OpenHardwareMonitor.Hardware;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public class SensorValueFormats : Dictionary<SensorType, string>
	{
		private string m_default = "{0}";

		public SensorValueFormats()
		{
			Add(SensorType.Temperature, "{0:0.00}C");
			Add(SensorType.Fan, "{0:0}RPM");
			Add(SensorType.Voltage, "{0:0.00}V");
			Add(SensorType.Power, "{0:0.00}W");
		}

		public string GetValueOrDefault(SensorType key)
		{
			string value;
			if (!TryGetValue(key, out value))
				return m_default;
			return value;
		}
	}
}
