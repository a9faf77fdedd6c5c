/*
 * Throttles callbacks: Schedule either reports that the period has passed or parks a state object
 * until it has, and one static background thread raises ScheduledTimeReached for parked states.
 * Every Scheduler shares the same blocking queue. The thread takes each entry, re-queues it while
 * its time is not yet reached, and otherwise hands over and clears the state, so handlers run on
 * that thread one after another. A period of zero means the time is always reached, so Schedule
 * then never parks anything.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.WelveZo
{
    public class Scheduler : IDisposable
    {
        private static readonly string ThreadName = typeof(RemoteComponent) + ".ThreadCallback";
        /// <summary>
        /// Unbounded FIFO queue; a scheduler can sit in it several times, and entries whose State
        /// is already null are dropped when taken.
        /// </summary>
        private static readonly BlockingCollection<Scheduler> PendingSchedulers = new BlockingCollection<Scheduler>(new ConcurrentQueue<Scheduler>());

        private uint periodMilliseconds;

        private long periodTicks;
        private long scheduledTimestamp;
        private bool disposed;

        private EventHandler<SchedulingEventArgs> scheduledTimeReached;

        private object state;

        static Scheduler()
        {
            Thread thread = new Thread(ThreadCallback) { Name = ThreadName, IsBackground = true };
            ThreadManager.Add(thread);
            thread.Start();
        }

        public Scheduler()
        {
            UpdatePeriodTicks();
        }

        private static void Enqueue(Scheduler scheduler)
        {
            PendingSchedulers.Add(scheduler);
        }

        /// <summary>
        /// GetConsumingEnumerable blocks while the queue is empty; the outer loop restarts
        /// consumption if the enumeration ever ends.
        /// </summary>
        private static void ThreadCallback()
        {
            while (true)
                foreach (var scheduler in PendingSchedulers.GetConsumingEnumerable())
                    scheduler.ProcessSchedule();
        }

        /// <summary>
        /// Compares raw Stopwatch timestamps, so periodTicks must be in Stopwatch ticks rather than
        /// TimeSpan ticks.
        /// </summary>
        public bool HasReachedScheduledTime => periodTicks == 0 || Stopwatch.GetTimestamp() >= scheduledTimestamp;

        public object State
        {
            get { return state; }
            private set { state = value; }
        }

        public uint PeriodMilliseconds
        {
            get { return periodMilliseconds; }
            set
            {
                if (periodMilliseconds == value)
                    return;

                periodMilliseconds = value;
                UpdatePeriodTicks();
            }
        }

        /// <summary>
        /// When the window has passed, it clears any parked state, starts a new window and returns
        /// false without raising the event; otherwise the given state replaces any earlier one, is
        /// raised once the window ends, and true is returned.
        /// </summary>
        public bool Schedule(object state)
        {
            if (HasReachedScheduledTime)
            {
                State = null;
                UpdateScheduledTime();
                return false;
            }

            State = state;
            Enqueue(this);
            return true;
        }

        private void UpdatePeriodTicks()
        {
            if (periodMilliseconds == 0)
            {
                periodTicks = 0;
                return;
            }

            // Example: 250 ms on a 10 MHz Stopwatch gives 0.25 × 10,000,000 = 2,500,000 ticks; the
            // floor drops any fraction.
            periodTicks = (long)Math.Floor(periodMilliseconds / 1000.0 * Stopwatch.Frequency);
        }

        public void UpdateScheduledTime()
        {
            scheduledTimestamp = Stopwatch.GetTimestamp() + periodTicks;
        }
        
        /// <summary>
        /// Raising the event does not start a new window, so the first Schedule call after a raised
        /// event finds the time reached and returns false.
        /// </summary>
        private void ProcessSchedule()
        {
            if (disposed)
                return;

            if (State == null)
                return;

            if (!HasReachedScheduledTime)
            {
                Enqueue(this);
                return;
            }

            var state = State;
            State = null;
            OnScheduledTimeReached(new SchedulingEventArgs(state));
        }

        /// <summary>
        /// Both accessors swap the delegate with CompareExchange and retry when another thread
        /// changed it between the read and the swap, so concurrent subscriptions are not lost.
        /// </summary>
        public event EventHandler<SchedulingEventArgs> ScheduledTimeReached
        {
            add
            {
                EventHandler<SchedulingEventArgs> previousHandler;
                EventHandler<SchedulingEventArgs> currentHandler = scheduledTimeReached;
                do
                {
                    previousHandler = currentHandler;
                    var newHandler = (EventHandler<SchedulingEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref scheduledTimeReached, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler<SchedulingEventArgs> previousHandler;
                EventHandler<SchedulingEventArgs> currentHandler = scheduledTimeReached;
                do
                {
                    previousHandler = currentHandler;
                    var newHandler = (EventHandler<SchedulingEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref scheduledTimeReached, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        protected virtual void OnScheduledTimeReached(SchedulingEventArgs e)
        {
            // CompareExchange with null for both values only reads the field atomically; handlers
            // run on the shared scheduler thread, so a slow handler delays every other scheduler.
            var eh = Interlocked.CompareExchange(ref scheduledTimeReached, null, null);
            eh?.Invoke(this, e);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Drops all handlers and marks the instance disposed, after which queued entries for it
        /// are ignored.
        /// </summary>
        private void Dispose(bool disposing)
        {
            try
            {
                if (!disposed && disposing)
                    scheduledTimeReached = null;
            }
            finally
            {
                disposed = true;
            }
        }
    }
}
