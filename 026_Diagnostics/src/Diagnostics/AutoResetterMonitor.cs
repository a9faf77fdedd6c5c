using System;
using System.Diagnostics;
using System.Timers;
using PRIRORA.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    /// <summary>
    ///     This class is a wrapper over AutoResetter. It activates logging of reset events.
    /// </summary>
    internal sealed class AutoResetterMonitor : IDisposable
    {
        // Because we are monitoring a part of our internal state, LogSource should be defined in this class
        // and not in the class that it is monitoring (in this case AutoResetter)
        private static readonly SeverityTraceSource LogSource = new SeverityTraceSource("AutoResetter");
        /// <summary>
        /// Interval between resets; the timer is created with this value, so it applies until
        /// ResetTime is changed.
        /// </summary>
        public static readonly TimeSpan DefaultResetTime = TimeSpan.FromSeconds(30); // Default reset time
        private readonly Timer timer;
        private IResettable resettable;
        private bool enabled;
        private DateTime? lastReset;
        private TimeSpan resetTime = DefaultResetTime;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="resettableObj">The object that should be monitored for reset events</param>
        public AutoResetterMonitor(IResettable resettableObj)
        {
            resettable = resettableObj;
            timer = new Timer(resetTime.TotalMilliseconds) {AutoReset = true};
        }

        /// <summary>
        ///     Starts or stops the periodic reset.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Setting the same value again is a no-op, so the Elapsed handler is never
                // subscribed twice.
                if (enabled == value) return;
                enabled = value;
                if (enabled)
                {
                    if (!timer.Enabled)
                    {
                        // The handler is attached only on enable and detached on disable, so a
                        // stopped monitor holds no subscription.
                        timer.Elapsed += Timer_Elapsed;
                        timer.Start();
                        // Start of the countdown for TimeUntilReset; it is cleared on disable so
                        // the countdown reads null.
                        lastReset = DateTime.Now;
                    }
                }
                else if (timer.Enabled)
                {
                    timer.Elapsed -= Timer_Elapsed;
                    timer.Stop();
                    lastReset = null;
                }
            }
        }

        /// <summary>
        ///     Resetter's Reset Time (TimeSpan)
        /// </summary>
        public TimeSpan ResetTime
        {
            get { return resetTime; }
            set
            {
                if (resetTime == value) return;
                // Changing Interval on a running System.Timers.Timer restarts its count, so the
                // next reset comes one full new interval from now.
                timer.Interval = value.TotalMilliseconds;
                resetTime = value;
            }
        }

        /// <summary>
        /// Null when disabled or before any start. Example: 30s reset time, last reset 12s ago,
        /// gives 18s; it can go negative if a tick is late.
        /// </summary>
        public TimeSpan? TimeUntilReset
        {
            get
            {
                if (!Enabled) return null;
                var start = lastReset;
                if (start == null) return null;
                return resetTime - (DateTime.Now - start.Value);
            }
        }

        /// <summary>
        ///     Reset the Resettable
        /// </summary>
        private void Reset()
        {
            if (resettable != null) resettable.Reset();
            lastReset = DateTime.Now;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so an exception here cannot reach the UI thread's
        /// handlers.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Interrupting a timer thread is bad form
            // Stuffing a bunch of exception handling on the same thread will rob resources from the main thread
            // Because of these 2 reasons there is unusually robust Exception handling here

            try
            {
                ThreadManager.AddAndSetDebugName("Timer_Elapsed");
                Reset();
            }
            catch (Exception ex)
            {
                LogSource.TraceEvent(TraceEventType.Error, 0, "Timer_Elapsed failed with {0}", ex);
                // Rethrows only when the process is configured to die on unhandled exceptions;
                // otherwise the failure is just logged and the timer keeps running.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
            finally
            {
                ThreadManager.ClearDebugName(); // May throw but tough luck
            }
        }

        ~AutoResetterMonitor()
        {
            Dispose(false);
        }

        /// <summary>
        ///     Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path touches the timer and the reference; the finalizer path
        /// does nothing, because other managed objects may already be finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Going through the property stops the timer and removes the Elapsed handler in
                // one place.
                Enabled = false; // This will stop, unsubscribe etc.
                resettable = null;
            }
        }
    }
}
