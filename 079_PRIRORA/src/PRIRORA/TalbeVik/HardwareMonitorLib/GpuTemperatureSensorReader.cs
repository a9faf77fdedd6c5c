/*
 * Monitors an ATI GPU temperature sensor against high-value thresholds. Unlike the CPU reader, it
 * takes the maximum of each frame, so one hot sample sets the frame's value. That value then goes
 * through 0.2 hysteresis and quieting. Each notifier is built with its own filter list.
 */
using System;
using System.Collections.Generic;
using OpenHardwareMonitor.Hardware;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public class GpuTemperatureSensorReader : SensorReader
	{
		protected NotificationStrings m_cpuTempMessages;

		public EventHandler<MsgEventArgs> m_messageEventHandler = null;

		public GpuTemperatureSensorReader(float warningThreshold, float errorThreshold)
			: base(HardwareType.GpuAti, SensorType.Temperature, null)
		{
			m_description = "GPU Temperature";
			m_cpuTempMessages = new NotificationStrings
			{
				{
					NotificationSeverity.Normal,
					"GPU temperature is normal"
				},
				{
					NotificationSeverity.Warning,
					"GPU temperature is high"
				},
				{
					NotificationSeverity.Error,
					"GPU temperature is very high"
				}
			};
			// With the 90 and 99 used by HardwareMonitor, the band is (99 − 90) × 0.2 = 1.8.
			// Normal turns to Warning above 91.8, Warning turns to Error above 100.8, and Warning
			// returns to Normal below 88.2.
			var notificationLevels = new HighValueNotificationLevels(warningThreshold, errorThreshold);

			List<NotificationFilter> filters = new List<NotificationFilter>();
			// Max example: frame samples 85, 93 and 88 give 93, which is Warning, even though
			// their mean of about 88.7 would stay Normal.
			filters.Add(new FrameNotificationFilter(FrameOperation.Max));
			filters.Add(new HysteresisNotificationFilter(0.2f));
			filters.Add(new QuietingNotificationFilter());

			StatusMessageNotifier statusMessageNotifier = new StatusMessageNotifier(filters, m_cpuTempMessages);
			statusMessageNotifier.m_messageEventHandler += OnStatusMessage;
			
			List<NotificationFilter> filters2 = new List<NotificationFilter>();
			filters2.Add(new FrameNotificationFilter(FrameOperation.Max));
			filters2.Add(new HysteresisNotificationFilter(0.2f));
			// The log chain repeats an unchanged Warning or Error every 60 seconds instead of the
			// default 180.
			filters2.Add(new QuietingNotificationFilter(60));
			var logHardwareHealthNotifier = new LogHardwareHealthNotifier(filters2, m_cpuTempMessages);

			List<HardwareHealthNotifier> notifiers = new List<HardwareHealthNotifier>();
			notifiers.Add(logHardwareHealthNotifier);

			SetNotification(notificationLevels, notifiers);
		}

		private void OnStatusMessage(object source, MsgEventArgs statusMessage)
		{
			EventHandler<MsgEventArgs> messageEventHandler = m_messageEventHandler;
			// Forwards the message with this reader as sender, invoking the local copy so a
			// concurrent unsubscribe cannot null it mid-call.
			messageEventHandler?.Invoke(this, statusMessage);
		}
	}
}
