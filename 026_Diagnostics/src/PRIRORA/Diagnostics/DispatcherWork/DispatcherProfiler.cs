using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.DispatcherWork.Commands;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.DispatcherWork
{
    /// <summary>
    /// Keeps track of Dispatcher work to aid performance profiling of WPF 
    /// applications.
    /// </summary>
    public class DispatcherProfiler : IDisposable, IResettable
    {
        #region Public constants

        /// <summary>
        /// Default average gap between method call samples; the parameterless constructor and the
        /// other constructor's optional argument both use it.
        /// </summary>
        public const uint DefaultSamplingPeriodInMilliseconds = 250;

        #endregion

        #region Public constructors

        /// <summary>
        /// Creates a new DispatcherProfiler instance for the CurrentDispatcher.
        /// </summary>
        public DispatcherProfiler()
            : this(Dispatcher.CurrentDispatcher, DefaultSamplingPeriodInMilliseconds)
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the Dispatcher on which this profiler runs.
        /// </summary>
        public Dispatcher Dispatcher { get { return dispatcher; } }

        /// <summary>
        /// Gets the profiler that samples Dispatcher method calls.
        /// </summary>
        internal MethodCallFrequencyProfiler MethodCallProfiler { get { return methodCallProfiler; } }

        /// <summary>
        /// Gets the tracker of Dispatcher operations.
        /// </summary>
        internal OperationsTracker OperationsTracker { get { return operationsTracker; } }

        /// <summary>
        /// Gets the auto-resetter of this profiler.
        /// </summary>
        internal AutoResetter AutoResetter { get { return autoResetter; } }

        /// <summary>
        /// Gets and sets the average period between periodic method call out
        /// samples in milliseconds.
        /// </summary>
        public uint SamplingPeriodMilliseconds
        {
            // The sampling period lives in the method call profiler, so this property stores
            // nothing of its own and takes effect there at once.
            get { return MethodCallProfiler.SampleInterval; }
            set { MethodCallProfiler.SampleInterval = value; }
        }
        
        /// <summary>
        /// Is Dispatcher operation monitoring and sampling enabled?
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Has the DispatcherProfiler been run since it was last reset?
        /// </summary>
        public bool HasRunSinceReset { get; private set; }

        /// <summary>
        /// Has the DispatcherProfiler ever been started?
        /// </summary>
        public bool HasEverRun { get { return LastStartTime.HasValue; } }

        /// <summary>
        /// Provides the DateTime of last starting monitoring of Dispatcher 
        /// operations, or null if Dispatcher operations have never been
        /// monitored.
        /// </summary>
        public DateTime? LastStartTime { get; private set; }

        /// <summary>
        /// Provides the DateTime of last stopping monitoring of Dispatcher
        /// operations, or null if Dispatcher operations have never been
        /// monitored or are currently being monitored.
        /// </summary>
        public DateTime? LastStopTime { get; private set; }

        /// <summary>
        /// Provides the DateTime of the last lifetime-long reset of the
        /// DispatcherProfiler, or, if it has never been reset, the DateTime of
        /// its creation.
        /// </summary>
        public DateTime LastResetTime { get; private set; }

        /// <summary>
        /// How long has the DispatcherProfiler just run (or, still be running)?
        /// This is the timespan between LastStartTime and LastStopTime, or, if
        /// the latter is null, the timespan since the former.  If it has never
        /// been started, this will be null.
        /// </summary>
        public TimeSpan? RunDuration
        {
            get
            {
                // Null only before the first Start; after that LastStartTime is never cleared, not
                // even by Reset.
                if (!LastStartTime.HasValue)
                {
                    return null;
                }
                else if (!LastStopTime.HasValue)
                {
                    // Still running, so measure up to now; the value keeps growing until Stop sets
                    // LastStopTime.
                    return DateTime.Now - LastStartTime.Value;
                }
                else
                {
                    return LastStopTime.Value - LastStartTime.Value;
                }
            }
        }

        /// <summary>
        /// How long has elapsed since the last reset?
        /// </summary>
        public TimeSpan? ResetDuration
        {
            get
            {
                return DateTime.Now - LastResetTime;
            }
        }

        #endregion

        /// <summary>
        /// Starts Dispatcher activity monitoring.
        /// </summary>
        /// <returns>True if monitoring was previously stopped and is now 
        /// started, false if nothing changed because monitoring was already
        /// in progress.</returns>
        public bool Start()
        {
            // Returning early keeps the hooks from being attached twice, which would report every
            // Dispatcher event twice.
            if (IsRunning)
            {
                // Already running.
                return false;
            }
            else
            {
                // LastStopTime is cleared so that RunDuration measures up to now while running.
                LastStartTime = DateTime.Now;
                LastStopTime = null;

                IsRunning = true;
                // Stays true until a Reset happens while stopped, so the collected data can be
                // told apart from an empty run.
                HasRunSinceReset = true;

                // Hooks are attached before isProfiling is set, so no event is handled with the
                // flag false; the sampler starts last.
                this.AttachHooks();
                isProfiling = true;

                MethodCallProfiler.Start();

                return true;
            }
        }

        /// <summary>
        /// Stops Dispatcher activity monitoring.
        /// </summary>
        /// <returns>True if monitoring was previously running and is now
        /// stopped, false if nothing changed because monitoring was already
        /// stopped.</returns>
        public bool Stop()
        {
            if (!IsRunning)
            {
                // Already stopped.
                return false;
            }

            // Clearing the flag first makes any hook already running on another thread return
            // early while the hooks are detached.
            isProfiling = false;

            DetachHooks();

            // The sampler is stopped after the hooks are gone, so no completed operation feeds it
            // once it has stopped.
            MethodCallProfiler.Stop();

            LastStopTime = DateTime.Now;

            IsRunning = false;
            return true;
        }

        /// <summary>
        /// Resets the DispatcherProfiler, clearing all its collected data.  If
        /// it is running, it will be stopped and restarted automatically.
        /// </summary>
        public void Reset()
        {
            // Data collection pauses while the tracker and sampler are cleared; the hooks stay
            // attached and return early meanwhile.
            if (IsRunning)
            {
                // pause data collection.
                isProfiling = false;
            }

            OperationsTracker.Reset();

            // Operation data is cleared first, then the sampler's data, and only then is the reset
            // time stamped.
            MethodCallProfiler.Clear();

            LastResetTime = DateTime.Now;
            if (IsRunning)
            {
                // restart data collection.
                isProfiling = true;
            }
            else
            {
                // Only a reset while stopped clears this; while running the profiler counts as
                // having run since the reset.
                HasRunSinceReset = false;
            }
        }

        /// <summary>
        /// Registers the method of the current Dispatcher call out frame for
        /// call stack tracking.
        /// </summary>
        /// <returns>True if the method was newly registered, else false.</returns>
        public bool MonitorCurrentCallOutOnDispatcher()
        {
            // Null when the calling code is not inside a Dispatcher call out.
            System.Diagnostics.StackFrame frame = DispatcherCallOut.GetCurrent();
            if (frame == null)
            {
                // If not running at all, then trivially we are not in any
                // call out.
                return false;
            }

            string methodName = frame.GetFullMethodName();
            // Returns false when the method name is already registered, so repeated calls from the
            // same method are harmless.
            return OperationsTracker.CallStackTracker.Register(methodName);
        }

        #region Private methods

        #region Dispatcher hook methods

        /// <summary>
        /// These handlers must match DetachHooks exactly, or a stopped profiler would keep
        /// receiving events.
        /// </summary>
        private void AttachHooks()
        {
            DispatcherHooks hooks = Dispatcher.Hooks;

            hooks.DispatcherInactive += DispatcherHooks_DispatcherInactive;
            hooks.OperationPosted += DispatcherHooks_OperationPosted;
            hooks.OperationAborted += DispatcherHooks_OperationAborted;
            hooks.OperationStarted += DispatcherHooks_OperationStarted;
            hooks.OperationCompleted += DispatcherHooks_OperationCompleted;
            hooks.OperationPriorityChanged += DispatcherHooks_OperationPriorityChanged;
        }

        private void DetachHooks()
        {
            DispatcherHooks hooks = Dispatcher.Hooks;

            hooks.DispatcherInactive -= DispatcherHooks_DispatcherInactive;
            hooks.OperationPosted -= DispatcherHooks_OperationPosted;
            hooks.OperationAborted -= DispatcherHooks_OperationAborted;
            hooks.OperationStarted -= DispatcherHooks_OperationStarted;
            hooks.OperationCompleted -= DispatcherHooks_OperationCompleted;
            hooks.OperationPriorityChanged -= DispatcherHooks_OperationPriorityChanged;
        }

        private void DispatcherHooks_DispatcherInactive(object sender, EventArgs e)
        {
            // Every hook checks this volatile flag first, so Stop and Reset take effect before the
            // hooks are detached or the data is cleared.
            if (!isProfiling)
            {
                return;
            }

            // The level is checked first so the string is not built when verbose tracing is off.
            if (Log.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
            {
                Log.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Inactive");
            }
        }

        private void DispatcherHooks_OperationPosted(object sender, DispatcherHookEventArgs e)
        {
            if (!isProfiling)
            {
                return;
            }

            OperationsTracker.OnOperationPosted(e.Operation);
        }

        private void DispatcherHooks_OperationAborted(object sender, DispatcherHookEventArgs e)
        {
            if (!isProfiling)
            {
                return;
            }

            OperationsTracker.OnOperationAborted(e.Operation);
        }

        private void DispatcherHooks_OperationStarted(object sender, DispatcherHookEventArgs e)
        {
            if (!isProfiling)
            {
                return;
            }

            OperationsTracker.OnOperationStarted(e.Operation);
        }

        private void DispatcherHooks_OperationCompleted(object sender, DispatcherHookEventArgs e)
        {
            if (!isProfiling)
            {
                return;
            }

            // Null when the operation was posted before profiling started or before a reset, so it
            // is not fed to the sampler.
            DispatcherOperationInfo operationInfo = OperationsTracker.OnOperationCompleted(e.Operation);

            if (operationInfo != null)
            {
                MethodCallProfiler.RecordCall(operationInfo.Name);
            }
        }

        private void DispatcherHooks_OperationPriorityChanged(object sender, DispatcherHookEventArgs e)
        {
            if (!isProfiling)
            {
                return;
            }

            OperationsTracker.OnOperationPriorityChanged(e.Operation);
        }
        #endregion

        #endregion


        #region Private data

        /// <summary>
        /// Volatile because Stop, Reset and Dispose may run on a thread other than the one the
        /// hooks fire on.
        /// </summary>
        private volatile bool isProfiling;

        private readonly Dispatcher dispatcher;
        private readonly MethodCallFrequencyProfiler methodCallProfiler;
        private readonly OperationsTracker operationsTracker = new OperationsTracker();

        private readonly AutoResetter autoResetter;

        #endregion


        #region IDisposable Support
        /// <summary>
        /// Disposes of the DispatcherProfiler, freeing any memory it occupies
        /// and clearing it from the Dispatcher.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes of the DispatcherProfiler, freeing any memory it occupies
        /// and clearing it from the Dispatcher.
        /// </summary>
        /// <param name="canDisposeOfManagedResources">Should managed resources
        /// be disposed of?</param>
        protected virtual void Dispose(bool canDisposeOfManagedResources)
        {
            if (canDisposeOfManagedResources)
            {
                Stop();

                // Every access to the registry of active profilers takes this lock, since
                // profilers for several dispatchers may be created or disposed concurrently.
                lock (activeProfilers)
                {
                    activeProfilers.Remove(Dispatcher);
                }
                // The profiler is stopped and removed from the registry before the auto-resetter
                // goes, so Current no longer returns it.
                AutoResetter.Dispose();
            }
        }
        #endregion

 
        #region Static methods

        /// <summary>
        /// Provides the current DispatcherProfiler, if it exists.  
        /// </summary>
        public static DispatcherProfiler Current
        {
            get
            {
                lock (activeProfilers)
                {
                    DispatcherProfiler profiler;
                    // Looked up by the calling thread's dispatcher, so this is null on a thread
                    // that has no profiler.
                    return (activeProfilers.TryGetValue(Dispatcher.CurrentDispatcher, out profiler))
                        ? profiler
                        : null;
                }
            }
        }

        /// <summary>
        /// Provides all Dispatcher priorities, ordered by priority.
        /// </summary>
        public static IEnumerable<DispatcherPriority> OrderedPriorities
        {
            get
            {
                return orderedPriorities;
            }
        }

        public static bool MonitorCurrentDispatcherWork()
        {
            // CurrentDispatcher is the calling thread's own dispatcher, so this check normally
            // passes.
            if (!Dispatcher.CurrentDispatcher.CheckAccess())
            {
                return false;
            }

            DispatcherProfiler profiler;
            lock (activeProfilers)
            {
                if (!activeProfilers.TryGetValue(Dispatcher.CurrentDispatcher, out profiler))
                {
                    return false;
                }
            }

            // Called outside the lock so the stack inspection does not hold up other threads using
            // the registry.
            return profiler.MonitorCurrentCallOutOnDispatcher();
        }

        #endregion


        #region Public constructors

        /// <summary>
        /// Creates a new DispatcherProfiler instance for the provided Dispatcher.
        /// </summary>
        /// <param name="dispatcher">Dispatcher.</param>
        /// <param name="samplingPeriodInMilliseconds">Sampling period in
        /// milliseconds.</param>
        public DispatcherProfiler(
            Dispatcher dispatcher, 
            uint samplingPeriodInMilliseconds = DefaultSamplingPeriodInMilliseconds)
        {
            // The registry entry is added before the fields are set; a constructor that throws
            // after this would leave a half-built profiler registered.
            PriroraAssert.Assert(dispatcher != null);

            lock (activeProfilers)
            {
                // Only one profiler per dispatcher; a second one would attach duplicate hooks to
                // the same dispatcher.
                if (activeProfilers.ContainsKey(dispatcher))
                {
                    throw new ArgumentException(
                        "A profiler has already been attached to the provided Dispatcher",
                        nameof(dispatcher));
                }
                activeProfilers[dispatcher] = this;
            }

            this.dispatcher = dispatcher;
            this.methodCallProfiler = new MethodCallFrequencyProfiler(samplingPeriodInMilliseconds);
            this.LastResetTime = DateTime.Now;

            autoResetter = new AutoResetter(this);
        }

        #endregion


        #region Private static data

        private static readonly SeverityTraceSource Log = new SeverityTraceSource("DispatcherProfiler");

        private static readonly Dictionary<Dispatcher, DispatcherProfiler> activeProfilers =
            new Dictionary<Dispatcher, DispatcherProfiler>();

        /// <summary>
        /// Sorted by numeric value, lowest first, so Invalid and Inactive come before the real
        /// priorities.
        /// </summary>
        private static readonly DispatcherPriority[] orderedPriorities = 
            (from DispatcherPriority priority in Enum.GetValues(typeof(DispatcherPriority))
                orderby priority
                select priority).ToArray();

        #endregion
    }
}
