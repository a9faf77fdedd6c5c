using System;
using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Process-wide start and end of the application. The program calls InformBeginInit and
    /// InformEndInit around its start-up and InformShuttingDown once when it ends; worker loops
    /// poll ApplicationHasBegunShuttingDown / ApplicationIsShuttingDown.
    /// </summary>
    public static class LifetimeManagement
    {
        /// <summary>
        /// How long shutdown waits for the OnBeginShutDown handlers to report their work done.
        /// </summary>
        public static readonly TimeSpan BeginShutDownTimeout = TimeSpan.FromSeconds(20);

        private static readonly TraceSource sm_Trace = new TraceSource("LifetimeManagement", SourceLevels.Information);
        private static readonly object sm_Lock = new object();
        private static volatile bool sm_ApplicationIsInitialising;
        private static volatile bool sm_ApplicationHasBegunShuttingDown;
        private static volatile bool sm_ApplicationIsShuttingDown;

        public static event EventHandler OnBeginInit;
        public static event EventHandler OnEndInit;

        /// <summary>
        /// Raised first on shutdown. A handler with work to finish registers with
        /// OnBeginShutDownProgressCombiner and reports 100 % when done.
        /// </summary>
        public static event EventHandler OnBeginShutDown;

        /// <summary>
        /// Raised after the begin-shutdown work is done or timed out.
        /// </summary>
        public static event EventHandler OnShutDown;

        public static ProgressCombiner OnBeginShutDownProgressCombiner { get; } = new ProgressCombiner();

        public static bool ApplicationIsInitialising => sm_ApplicationIsInitialising;

        public static bool ApplicationHasBegunShuttingDown => sm_ApplicationHasBegunShuttingDown;

        public static bool ApplicationIsShuttingDown => sm_ApplicationIsShuttingDown;

        public static void InformBeginInit()
        {
            sm_ApplicationIsInitialising = true;
            OnBeginInit?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Ends initialisation: raises OnEndInit, and InitManager's OnFinishedInitialising.
        /// </summary>
        public static void InformEndInit()
        {
            sm_ApplicationIsInitialising = false;
            OnEndInit?.Invoke(null, EventArgs.Empty);
            InitManager.ProcessInitialising = false;
        }

        /// <summary>
        /// Runs the shutdown once; later calls only trace their source.
        /// </summary>
        public static void InformShuttingDown(ShutdownSource source)
        {
            lock (sm_Lock)
            {
                if (sm_ApplicationHasBegunShuttingDown)
                {
                    sm_Trace.TraceEvent(TraceEventType.Verbose, 0, "InformShuttingDown({0}): shutdown already under way", source);
                    return;
                }
                sm_ApplicationHasBegunShuttingDown = true;
            }

            sm_Trace.TraceEvent(TraceEventType.Information, 0, "InformShuttingDown({0})", source);
            OnBeginShutDown?.Invoke(null, EventArgs.Empty);
            if (!OnBeginShutDownProgressCombiner.WaitForCompletion(BeginShutDownTimeout))
            {
                sm_Trace.TraceEvent(TraceEventType.Warning, 0, "InformShuttingDown: begin-shutdown work at {0}% after {1}", OnBeginShutDownProgressCombiner.Progress, BeginShutDownTimeout);
            }

            sm_ApplicationIsShuttingDown = true;
            OnShutDown?.Invoke(null, EventArgs.Empty);
        }
    }
}
