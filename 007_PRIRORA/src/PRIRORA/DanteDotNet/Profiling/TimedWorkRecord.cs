/*
 * Immutable record of one timed unit of work. Profiler.DoWork creates one when an action's
 * duration exceeds the punctuality threshold, and Profiler.TardyWork hands out the collected
 * records as an array snapshot.
 */
namespace PRIRORA.DanteDotNet.Profiling
{
    /// <summary>
    /// Records a unit of work that took longer than the punctuality threshold
    /// </summary>
    public sealed class TimedWorkRecord
    {
        /// <summary>
        /// Both values come from Environment.TickCount, which is in milliseconds. The start can
        /// wrap to a negative number; the duration is the difference between two such readings.
        /// </summary>
        public TimedWorkRecord(int startTimeTicks, int durationTicks, string callingContext)
        {
            this.m_startTimeTicks = startTimeTicks;
            this.m_durationTicks = durationTicks;
            this.m_callingContext = callingContext;
        }

        public int StartTimeTicks
        {
            get { return this.m_startTimeTicks; }
        }

        public int DurationTicks
        {
            get { return this.m_durationTicks; }
        }

        public string CallingContext
        {
            get { return this.m_callingContext; }
        }


        private readonly int m_startTimeTicks;
        private readonly int m_durationTicks;
        private readonly string m_callingContext;
    }
}
