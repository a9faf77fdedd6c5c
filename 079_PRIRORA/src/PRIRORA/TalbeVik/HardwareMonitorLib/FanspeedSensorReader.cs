/*
 * Watches a Super I/O fan sensor and warns when its speed drops. The constructor wires low-value
 * levels to two notifiers. Each notifier has its own filter chain: a frame mean, then quieting.
 * The status notifier repeats an unchanged non-normal state no more often than every 180 seconds
 * by default, and the log notifier every 60. Status messages are re-raised through this reader's
 * public handler.
 */
using System;
using System.Collections.Generic;
using OpenHardwareMonitor.Hardware;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public class FanspeedSensorReader : SensorReader
	{
		protected NotificationStrings m_fanspeedMessages;

		public EventHandler<MsgEventArgs> m_messageEventHandler = null;

		public FanspeedSensorReader(string name, float warningThreshold = 300, float errorThreshold = 1)
			: base(HardwareType.SuperIO, SensorType.Fan, name)
		{
			m_description = "Fanspeed";
			m_fanspeedMessages = new NotificationStrings
			{
				{ NotificationSeverity.Normal, m_name + " Fanspeed is normal" },
				{ NotificationSeverity.Warning, m_name + " Fanspeed is low" },
				{ NotificationSeverity.Error, m_name + " Fan has stopped" }
			};
			// Low-value levels with the defaults 300 and 1: a frame mean of 0.5 is Error, 150 is
			// Warning, and 300 or more is Normal.
			var notificationLevels = new LowValueNotificationLevels(warningThreshold, errorThreshold);

			// Each notifier gets fresh filter instances because the filters keep state (frame
			// buffer, last severity, last time), and sharing them would mix the two streams.
			var statusMessageNotifier = new StatusMessageNotifier(new List<NotificationFilter> { new FrameNotificationFilter(FrameOperation.Mean), new QuietingNotificationFilter() }, m_fanspeedMessages);
			statusMessageNotifier.m_messageEventHandler += OnStatusMessage;
			var logHardwareHealthNotifier = new LogHardwareHealthNotifier(new List<NotificationFilter> { new FrameNotificationFilter(FrameOperation.Mean), new QuietingNotificationFilter(60) }, m_fanspeedMessages);
			var notifiers = new List<HardwareHealthNotifier> { statusMessageNotifier, logHardwareHealthNotifier };

			SetNotification(notificationLevels, notifiers);
		}

		private void OnStatusMessage(object source, MsgEventArgs statusMessage)
		{
			// The handler is copied to a local before the check, so a concurrent unsubscribe
			// cannot null it between the check and the call. The sender becomes this reader rather
			// than the inner notifier.
			EventHandler<MsgEventArgs> messageEventHandler = m_messageEventHandler;
			if (messageEventHandler != null)
				messageEventHandler(this, statusMessage);
		}
	}
}
