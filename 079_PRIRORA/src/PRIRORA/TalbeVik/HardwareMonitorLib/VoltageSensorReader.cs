/*
 * Configures a SensorReader for voltage sensors with the given name on SuperIO hardware, grading
 * readings with LowValueNotificationLevels built from the two thresholds and feeding them to two
 * notifiers: a StatusMessageNotifier whose messages are re-raised through m_messageEventHandler,
 * and a LogHardwareHealthNotifier. The constructor sets up notification only; sensors still have
 * to be added, for example through FindSensorsAndAdd.
 */
using OpenHardwareMonitor.Hardware;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
    public class VoltageSensorReader : SensorReader
    {
        protected NotificationStrings m_voltageMessages;

        public EventHandler<MsgEventArgs> m_messageEventHandler;

        public VoltageSensorReader(string name, float warningThreshold, float errorThreshold) :
            base(HardwareType.SuperIO, SensorType.Voltage, name)
        {
            m_description = "Voltage";

            // The warning and error texts are identical; a null name makes each text begin at "
            // voltage".
            m_voltageMessages = new NotificationStrings
            {
                { NotificationSeverity.Normal, m_name + " voltage is good" },
                { NotificationSeverity.Warning, m_name + " voltage is low" },
                { NotificationSeverity.Error, m_name + " voltage is low" }
            };

            var notificationLevels = new LowValueNotificationLevels(warningThreshold, errorThreshold);

            // Both notifiers get the same filter chain except the QuietingNotificationFilter
            // argument, 180 here and 60 for the log notifier.
            var messageNotifier = new StatusMessageNotifier(
                new List<NotificationFilter>
                {
                    new FrameNotificationFilter(FrameOperation.Mean),
                    new HysteresisNotificationFilter(0.2f),
                    new QuietingNotificationFilter(180)
                },
                m_voltageMessages);
            messageNotifier.m_messageEventHandler += OnMessage;

            var logNotifier = new LogHardwareHealthNotifier(
                new List<NotificationFilter>
                {
                    new FrameNotificationFilter(FrameOperation.Mean),
                    new HysteresisNotificationFilter(0.2f), 
                    new QuietingNotificationFilter(60)
                },
                m_voltageMessages);

            var notifiers = new List<HardwareHealthNotifier> { messageNotifier, logNotifier };

            SetNotification(notificationLevels, notifiers);
        }

        /// <summary>
        /// Re-raises the notifier's message with this reader as sender, so subscribers to
        /// m_messageEventHandler see the reader rather than the notifier; with no subscriber
        /// nothing happens.
        /// </summary>
        private void OnMessage(object sender, MsgEventArgs e)
        {
            m_messageEventHandler?.Invoke(this, e);
        }
    }
}
