/*
 * Maps a sensor value to Normal, Warning or Error using a warning and an error threshold.
 * High-value levels alarm as the value rises above them, and low-value levels as it falls below.
 * Severity judges a value on its own with strict comparisons. SeverityHysteresis starts from the
 * previous state and moves only once the value passes a threshold by a margin of (threshold gap) ×
 * factor, so values hovering near a threshold do not flap.
 */
namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public abstract class NotificationLevels
	{
		public abstract NotificationSeverity Severity(float value);

		public abstract NotificationSeverity SeverityHysteresis(float value, NotificationSeverity state, float hysteresisFactor);
	}

	public class HighValueNotificationLevels : NotificationLevels
	{
		private readonly float m_warningThreshold;
		private readonly float m_errorThreshold;

		public HighValueNotificationLevels(float warningThreshold, float errorThreshold)
		{
			m_warningThreshold = warningThreshold;
			m_errorThreshold = errorThreshold;
		}

		/// <summary>
		/// Comparisons are strict: with 80 and 88, a value of 88 is Warning and 80 is Normal.
		/// </summary>
		public override NotificationSeverity Severity(float value)
		{
			if (value > m_errorThreshold)
				return NotificationSeverity.Error;
			if (value > m_warningThreshold)
				return NotificationSeverity.Warning;
			return NotificationSeverity.Normal;
		}

		public override NotificationSeverity SeverityHysteresis(float value, NotificationSeverity state, float hysteresisFactor)
		{
			NotificationSeverity newSeverity = state;
			// The error threshold must lie above the warning threshold for the band to be
			// positive, e.g. (88 − 80) × 0.2 = 1.6.
			float tempHysteresis = (m_errorThreshold - m_warningThreshold) * hysteresisFactor;

			switch (state)
			{
				case NotificationSeverity.Error:
					// Both checks run, so a drop from Error straight below 78.4 ends at Normal. A
					// value of 87 is still above 86.4, so the state stays Error.
					if (value < m_errorThreshold - tempHysteresis)
						newSeverity = NotificationSeverity.Warning;
					if (value < m_warningThreshold - tempHysteresis)
						newSeverity = NotificationSeverity.Normal;
					break;
				case NotificationSeverity.Warning:
					// The else-if allows one move per call. From Warning, the value must pass 89.6
					// to reach Error or fall below 78.4 to return to Normal.
					if (value > m_errorThreshold + tempHysteresis)
						newSeverity = NotificationSeverity.Error;
					else if (value < m_warningThreshold - tempHysteresis)
						newSeverity = NotificationSeverity.Normal;
					break;
				case NotificationSeverity.Normal:
					// The second check overrides the first, so a jump from Normal past 89.6 goes
					// straight to Error.
					if (value > m_warningThreshold + tempHysteresis)
						newSeverity = NotificationSeverity.Warning;
					if (value > m_errorThreshold + tempHysteresis)
						newSeverity = NotificationSeverity.Error;
					break;
				default:
					break;
			}
			return newSeverity;
		}
	}

	public class LowValueNotificationLevels : NotificationLevels
	{
		private readonly float m_warningThreshold;
		private readonly float m_errorThreshold;

		public LowValueNotificationLevels(float warningThreshold, float errorThreshold)
		{
			m_warningThreshold = warningThreshold;
			m_errorThreshold = errorThreshold;
		}

		public override NotificationSeverity Severity(float value)
		{
			// Comparisons are strict: a value equal to the error threshold is Warning, not Error.
			if (value < m_errorThreshold)
				return NotificationSeverity.Error;
			if (value < m_warningThreshold)
				return NotificationSeverity.Warning;
			return NotificationSeverity.Normal;
		}

		public override NotificationSeverity SeverityHysteresis(float value, NotificationSeverity state, float hysteresisFactor)
		{
			NotificationSeverity newSeverity = state;
			// Here the warning threshold must lie above the error threshold. For 300 and 1 the
			// band is 299 × 0.2 = 59.8.
			float tempHysteresis = (m_warningThreshold - m_errorThreshold) * hysteresisFactor;

			switch (state)
			{
				case NotificationSeverity.Error:
					// Leaving Error needs a value above 60.8 for Warning, or above 359.8 for
					// Normal; the later check wins.
					if (value > m_errorThreshold + tempHysteresis)
						newSeverity = NotificationSeverity.Warning;
					if (value > m_warningThreshold + tempHysteresis)
						newSeverity = NotificationSeverity.Normal;
					break;
				case NotificationSeverity.Warning:
					if (value < m_errorThreshold - tempHysteresis)
						newSeverity = NotificationSeverity.Error;
					else if (value > m_warningThreshold + tempHysteresis)
						newSeverity = NotificationSeverity.Normal;
					break;
				case NotificationSeverity.Normal:
					// Normal drops to Warning below 240.2 and to Error below 1 − 59.8 = −58.8.
					if (value < m_warningThreshold - tempHysteresis)
						newSeverity = NotificationSeverity.Warning;
					if (value < m_errorThreshold - tempHysteresis)
						newSeverity = NotificationSeverity.Error;
					break;
				default:
					break;
			}
			return newSeverity;
		}
	}
}
