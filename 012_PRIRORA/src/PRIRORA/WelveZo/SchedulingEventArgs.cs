/*
 * Carries the parked state object that Scheduler passes to its ScheduledTimeReached handlers.
 */
using System;

namespace PRIRORA.WelveZo
{
    public class SchedulingEventArgs : EventArgs
    {
        public SchedulingEventArgs(object state)
        {
            State = state;
        }

        public object State { get; }
    }
}
