/*
 * Turns each reading that survives its filters into a status-message event. It uses the message
 * text for the reading's severity and a matching message class: plain for Normal, warning for
 * Warning, error for Error. All three use the same WarningTimeout duration. Other severities raise
 * nothing.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
	public class StatusMessageNotifier : HardwareHealthNotifier
	{
		private readonly NotificationStrings m_messages;

		public EventHandler<MsgEventArgs> m_messageEventHandler = null;

		public StatusMessageNotifier(List<NotificationFilter> filters, NotificationStrings messages)
			: base(filters)
		{
			m_messages = messages;
		}

		private void OnStatusMessage(MsgEventArgs message)
		{
			// The handler is copied before the null check, so an unsubscribe on another thread
			// between the check and the call cannot leave a null handler.
			EventHandler<MsgEventArgs> messageEventHandler = m_messageEventHandler;
			if (messageEventHandler != null)
				messageEventHandler(this, message);
		}

		protected override void Notify(SensorReading sensorReading)
		{
			NotificationSeverity severity = sensorReading.Severity;
			switch (severity)
			{
				case NotificationSeverity.Normal:
					OnStatusMessage(new MsgEventArgs(m_messages[severity], MsgAssignerArgs.StatusMessageDuration.WarningTimeout));
					break;
				case NotificationSeverity.Warning:
					OnStatusMessage(new WarningMsgEventArgs(m_messages[severity], MsgAssignerArgs.StatusMessageDuration.WarningTimeout));
					break;
				case NotificationSeverity.Error:
					OnStatusMessage(new ErrorMsgEventArgs(m_messages[severity], MsgAssignerArgs.StatusMessageDuration.WarningTimeout));
					break;
				default:
					return;
			}
			return;
		}
	}
}
