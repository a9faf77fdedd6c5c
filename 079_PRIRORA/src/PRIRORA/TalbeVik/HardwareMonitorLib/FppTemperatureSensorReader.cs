/*
 * Monitors CPU temperature and reports when it rises above the given warning and error thresholds.
 * Readings are averaged per frame, then passed through 0.2 hysteresis so a value near a threshold
 * does not flip the state. They are then quieted before reaching either the status-message
 * notifier or the trace log. Messages from the status notifier are re-raised with this reader as
 * sender.
 */
using System;
using System.Collections.Generic;
using OpenHardwareMonitor.Hardware;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public class FppTemperatureSensorReader : SensorReader
	{
		protected NotificationStrings m_cpuTempMessages;

		public EventHandler<MsgEventArgs> m_messageEventHandler = null;

		public FppTemperatureSensorReader(float warningThreshold, float errorThreshold) 
			: base(HardwareType.CPU, SensorType.Temperature, null)
		{
			m_description = "FPP CPU Temperature";
			m_cpuTempMessages = new NotificationStrings
			{
				{ NotificationSeverity.Normal, "FPP temperature is normal" },
				{ NotificationSeverity.Warning, "FPP temperature is high" },
				{ NotificationSeverity.Error, "FPP temperature is very high" }
			};
			// HardwareMonitor passes 80 and 88, giving a hysteresis band of (88 − 80) × 0.2 = 1.6.
			// Normal turns to Warning above 81.6, and Warning returns to Normal below 78.4.
			var notificationLevels = new HighValueNotificationLevels(warningThreshold, errorThreshold);

			var statusMessageNotifier = new StatusMessageNotifier(new List<NotificationFilter>{ new FrameNotificationFilter(FrameOperation.Mean), new HysteresisNotificationFilter(0.2f), new QuietingNotificationFilter() }, m_cpuTempMessages);
			statusMessageNotifier.m_messageEventHandler += OnStatusMessage;
			// The log chain differs only in its 60-second quieting interval, so an unchanged
			// Warning or Error is logged every minute rather than every three.
			var logHardwareHealthNotifier = new LogHardwareHealthNotifier(new List<NotificationFilter> {new FrameNotificationFilter(FrameOperation.Mean), new HysteresisNotificationFilter(0.2f), new QuietingNotificationFilter(60) }, m_cpuTempMessages);
			var notifiers = new List<HardwareHealthNotifier> { statusMessageNotifier, logHardwareHealthNotifier };

			SetNotification(notificationLevels, notifiers);
		}

		private void OnStatusMessage(object source, MsgEventArgs statusMessage)
		{
			// Re-raises the status notifier's message with this reader as sender; the local copy
			// guards against the handler being cleared in between.
			EventHandler<MsgEventArgs> messageEventHandler = m_messageEventHandler;
			if (messageEventHandler != null)
				messageEventHandler(this, statusMessage);
		}
	}
}
