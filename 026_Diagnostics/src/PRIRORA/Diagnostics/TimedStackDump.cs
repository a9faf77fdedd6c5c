using System;
using System.Timers;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Timer = System.Timers.Timer;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// Dump thread(s) stackdump if not disposed before the timeout passes.
    /// 
    /// This is handy for analyzing deadlocks or hangs if the application expects some kind of response before a timeout.
    /// </summary>
    public class TimedStackDump : IDisposable
    {
        #region Constants

        /// <summary>
        /// The trace source.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("TimedStackDump");

        #endregion

        #region Variables

        private readonly Timer timer;

        private bool disposed;

        #endregion

        #region Constructor

        /// <summary>
        /// Create the timer that dumps the stacks once the given timeout passes.
        /// </summary>
        /// <param name="timeout">Timeout in milliseconds after which the stackdump is spewed.</param>
        public TimedStackDump(double timeout)
        {
            timer = new Timer(timeout);
            timer.Elapsed += Timer_Elapsed;
            // With AutoReset off, the dump runs at most once for each StartTiming.
            timer.AutoReset = false;
        }

        #endregion

        #region Methods/Functions

        /// <summary>
        /// Timed stackdump event delegate.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("StackDumpOnTimeout");
                Console.WriteLine("##### Stack dump after timeout begins #####");
                ListThreads.ShowStackdump();
                Console.WriteLine("##### Stack dump after timeout ends #####");
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StackDumpOnTimeout failed with {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Calling this again on a running System.Timers.Timer restarts the countdown from zero.
        /// </summary>
        public void StartTiming()
        {
            timer.Start();
        }

        public void StopTiming()
        {
            timer.Stop();
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// disposed is set even when disposing is false. In that case the timer is left for its own
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    timer.Dispose();
                }
            }
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
