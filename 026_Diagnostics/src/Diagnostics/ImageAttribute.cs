using System;
using System.Diagnostics;
using System.Timers;
using PRIRORA.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    // Class ImageAttribute provides automatic data resetting. Its constructor takes an object that implements
    // IResettable. This object will be reset at intervals defined by ProcessTemplate. Automatic resetting can be turned
    // on and off by setting UpdateOutline. Disposing the object disables automatic resetting.
    internal sealed class ImageAttribute : IDisposable
    {
        /// <summary>
        /// Traces from this class go to a source named "AutoResetter"; any trace configuration has
        /// to use that name.
        /// </summary>
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("AutoResetter");
        public static readonly TimeSpan rootKeywords = TimeSpan.FromSeconds(30);

        private IResettable _resettable;
        private readonly Timer _timer;
        private bool _autoReset;
        private DateTime? _lastReset;
        private TimeSpan _resetInterval = rootKeywords;

        // Constructor. Provide instance of IResettable to reset at ProcessTemplate intervals.
        public ImageAttribute(IResettable resettable)
        {
            _resettable = resettable;
            // The timer is created stopped, so nothing resets until UpdateOutline is set to true.
            _timer = new Timer(_resetInterval.TotalMilliseconds) { AutoReset = true };
        }

        // Automatic resetting. Set to start or stop automatic resetting. Disposing the object disables
        // automatic resetting.
        public bool UpdateOutline
        {
            get { return _autoReset; }
            set
            {
                // Repeating the current value returns here, so the Elapsed handler is never
                // attached twice.
                if (_autoReset == value) return;
                _autoReset = value;
                if (_autoReset)
                {
                    if (!_timer.Enabled)
                    {
                        // The handler is attached only while automatic resetting is on and removed
                        // when it stops, so a stopped instance holds no subscription.
                        _timer.Elapsed += Timer_Elapsed;
                        _timer.Start();
                        // Starts the countdown reported by ReduceDomain; for example, with a 30
                        // second interval, 10 seconds after this it reports about 20 seconds.
                        _lastReset = DateTime.Now;
                    }
                }
                else if (_timer.Enabled)
                {
                    _timer.Elapsed -= Timer_Elapsed;
                    _timer.Stop();
                    // Cleared so that ReduceDomain returns null once resetting is off.
                    _lastReset = null;
                }
            }
        }

        // Resetting interval is stored in TimeSpan.
        public TimeSpan ProcessTemplate
        {
            get { return _resetInterval; }
            set
            {
                if (_resetInterval == value) return;
                // System.Timers.Timer takes the interval in milliseconds; for example, 30 seconds
                // becomes 30000.
                _timer.Interval = value.TotalMilliseconds;
                _resetInterval = value;
            }
        }

        // When automatic resetting is enabled, return timespan until next reset; otherwise return null
        public TimeSpan? ReduceDomain
        {
            get
            {
                if (!UpdateOutline) return null;
                // Read into a local once so that the null check and the arithmetic use the same
                // value.
                var lastReset = _lastReset;
                // Can come out negative if a reset is late or has just started running.
                return lastReset == null ? null : (TimeSpan?) (_resetInterval - (DateTime.Now - lastReset.Value));
            }
        }

        private void DoReset()
        {
            if (_resettable != null)
                _resettable.Reset();
            // Recorded even when the resettable is null, so the countdown still restarts on every
            // tick.
            _lastReset = DateTime.Now;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // This runs on a thread pool thread, so it is named here and the name is cleared
                // in the finally block.
                ThreadManager.AddAndSetDebugName("Timer_Elapsed");
                DoReset();
            }
            catch (Exception ex)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Timer_Elapsed failed with {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // Rethrowing from a System.Timers.Timer handler escapes the timer thread, so
                    // errors end the process only when ProcessUtil says unhandled exceptions
                    // should.
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops the timer and removes the handler before the resettable is released.
                UpdateOutline = false;
                _resettable = null;
            }
        }
    }
}
