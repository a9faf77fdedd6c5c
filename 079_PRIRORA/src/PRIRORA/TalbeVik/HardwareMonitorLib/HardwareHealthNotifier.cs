/*
 * Passes each sensor reading through an ordered chain of notification filters and hands whatever
 * survives to the subclass's Notify. Each filter receives the previous filter's output, and
 * frameEnd goes to every filter. A null from any filter stops the chain and suppresses Notify.
 * NotificationStrings maps a severity to its text.
 */
using System.Collections.Generic;

namespace PRIRORA.TalbeVik.HardwareMonitorLib
{
    public abstract class HardwareHealthNotifier
    {
        private readonly List<NotificationFilter> notificationFilters;
        protected abstract void Notify(SensorReading sensorReading);

        protected HardwareHealthNotifier(List<NotificationFilter> filters)
        {
            notificationFilters = filters;
        }

        public void Update(bool frameEnd, SensorReading sensorReading)
        {
            foreach (var filter in notificationFilters)
            {
                sensorReading = filter.InputValue(frameEnd, sensorReading);
                if (sensorReading == null)
                {
                    break;
                }
            }
            if (sensorReading != null)
            {
                Notify(sensorReading);
            }
        }
    }
    public class NotificationStrings : Dictionary<NotificationSeverity, string>
    {
    }
}
