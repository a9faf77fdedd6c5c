namespace Diagnostics
{
    using System;
    using System.Timers;
    using PRIRORA.Diagnostics;
    using PRIRORA.UtilsLib;

    internal sealed class AutoResetter : IDisposable
    {
        private IResettable resettable;
        private readonly Timer timer;
        private bool EnableReset;
        private DateTime? resetTime;
        private TimeSpan Interval = DefaultInterval;

        public AutoResetter(IResettable resettable)
        {
            this.resettable = resettable;
            this.timer = new Timer(this.Interval.TotalMilliseconds) { AutoReset = true };
        }
        private static readonly PRIRORA.Severity.SeverityTraceSource traceSource = new PRIRORA.Severity.SeverityTraceSource("AutoResetter");
        public static readonly TimeSpan DefaultInterval = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Gets or sets whether to reset at a specified interval of time since the last reset.
        /// </summary>
        /// <returns>True if <see cref="AutoResetter"/> fires <see cref="PRIRORA.Diagnostics.IResettable.Reset"/>.</returns>
		public bool Enabled
		{
		    get => this.EnableReset;
		    set
		    {
			    if (this.EnableReset == value)
				    return;
			    this.EnableReset = value;
			    if (this.EnableReset)
			    {
				    if (!this.timer.Enabled)
				    {
					    // The handler is attached only while enabled and detached on disable, so
					    // toggling never adds it twice.
					    this.timer.Elapsed += this.Timer_Elapsed;
					    this.timer.Start();
					    // The countdown starts now, so the first reset falls one full interval
					    // after enabling.
					    this.resetTime = DateTime.Now;
                    }

                    return;
			    }

			    if (this.timer.Enabled)
			    {
				    this.timer.Elapsed -= this.Timer_Elapsed;
				    this.timer.Stop();
				    this.resetTime = null;
			    }
		    }
	    }

	    /// <summary>
	    /// Gets/sets the interval of time since last reset when the <see cref="Reset"/> method will be called.
	    /// </summary>
	    /// <returns>The default is 30 seconds.</returns>
	    public TimeSpan ResetInterval
	    {
		    get => this.Interval;
		    set
		    {
			    if (this.Interval == value)
				    return;
			    // Changing the interval on a running timer restarts its countdown, but resetTime
			    // is left as is, so the remaining time may not match the next tick.
			    this.timer.Interval = value.TotalMilliseconds;
			    this.Interval = value;
		    }
	    }

	    /// <summary>
	    /// Gets the timespan of time remaining until the next reset or <c>null</c> if not enabled.
	    /// </summary>
	    public TimeSpan? TimeUntilReset
	    {
            get
            {
                if (!this.Enabled) return null;
                if (this.resetTime == null) return null;
                
                // Remaining time counts from the start or the last reset; it can go negative if a
                // tick is late or a reset is slow, e.g. a 30 s interval with 31 s elapsed gives -1
                // s.
                return this.Interval - (DateTime.Now - this.resetTime.Value);
			}
	    }

        void Reset()
        {
            resettable?.Reset();
            // The time is recorded after Reset returns, so the next countdown excludes the time
            // spent resetting; if Reset throws, the old time remains.
            resetTime = DateTime.Now;
        }

        /// <summary>This is the event handler registered with the <see cref="System.Timers.Timer"/> object; with delegate signature <see cref="System.Timers.ElapsedEventHandler"/></summary>
        /// <param name="sender">The <see cref="System.Timers.Timer"/> object.</param>
        /// <param name="e">Data from the event handler</param>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("Timer_Elapsed");
                this.Reset();
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Timer_Elapsed failed with {0}", ex);
                // Rethrowing from a System.Timers handler happens on a pool thread, so this is
                // only honoured when unhandled exceptions are set to end the process.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally { ThreadManager.ClearDebugName(); }
        }

        public void Dispose() => Cleanup(true);

        void Cleanup(bool disposing)
        {
            if (!disposing)
                return;

            // Disabling first stops the timer and detaches the handler before the target is
            // released.
            this.Enabled = false;

            this.resettable = null;
        }
    }
}
