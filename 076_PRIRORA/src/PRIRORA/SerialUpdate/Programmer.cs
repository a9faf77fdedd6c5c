using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SerialUpdate
{
    /// <summary>
    /// This class implements serial updating for any device implementing the serial download protocol.
    /// </summary>
    public sealed class Programmer
    {
        /// <summary>
        /// Shared by every session this class builds, so all session tracing goes to one source.
        /// </summary>
        private static readonly TraceSource traceSource = new SeverityTraceSource("SerialUpdate.Programmer");
        /// <summary>
        /// Passed by callers to ProgFileParser.ReadRequiredVersion; the trailing space is part of
        /// the key, so the version text starts right after it.
        /// </summary>
        public const string FirmwareVersionSearchKey = "This is the software version ";
        /// <summary>
        /// Manages the running of an asynchronous task.
        /// </summary>
        private BackgroundWorker BackgroundWorker
        {
            get { return backgroundWorker; }
            set { backgroundWorker = value; }
        }
        private MemoryBlockProgrammingSpecification memoryBlockProgrammingSpecification;
        private bool lastIsProgramming;
        private int lastProgressPercentage;
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Object to report progress.
        /// </summary>
        public IProgrammingStatus ProgrammingStatus
        {
            get { return programmingStatus; }
            set { programmingStatus = value; }
        }
        private IProgrammingStatus programmingStatus;
        /// <summary>
        /// The current programming session, or null if no programming session is underway.
        /// </summary>
        public ProgrammingSession CurrentSession
        {
            get { return currentSession; }
            private set { currentSession = value; }
        }
        private ProgrammingSession currentSession;
        /// <summary>
        /// Are we currently programming?
        /// Subscribe to <see cref="ProgressChanged"/> event to be kept abreast of progress events.
        /// </summary>
        public bool IsProgramming
        {
            get { return BackgroundWorker.IsBusy; }
        }
        /// <summary>
        /// Returns true if the programmer last tried to program and failed (as opposed to being stopped by user).
        /// </summary>
        public bool LastRunFailed { get; private set; }

        public Programmer()
        {
            // Cancellation must stay enabled; Stop checks WorkerSupportsCancellation and refuses
            // without it, and OnDoWork calls CancelAsync after a failed run.
            BackgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            BackgroundWorker.DoWork += OnDoWork;
            BackgroundWorker.ProgressChanged += OnWorkerProgressChanged;
            BackgroundWorker.RunWorkerCompleted += OnWorkerCompleted;
        }

        /// <summary>
        /// Sets the programming parameters. Can NOT be called when programming is underway.
        /// </summary>
        public bool StoreSpecification(MemoryBlockProgrammingSpecification spec)
        {
            // The specification is read while the worker runs, so it must not change mid-run.
            if (IsProgramming) return false;
            memoryBlockProgrammingSpecification = spec;
            return true;
        }
        /// <summary>
        /// Start the process of programming. This only gets the process started, it does not start programming.
        /// </summary>
        public bool Start()
        {
            if (IsProgramming)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Programming is already underway.");
                return false;
            }

            if (memoryBlockProgrammingSpecification == null)
            {
                NotifyStatus("No programming parameters provided.");
                return false;
            }

            ProgrammingSession session;
            var port = memoryBlockProgrammingSpecification.SerialPort.DeviceProxy;
            try
            {
                // BuildSession may throw; the catch below resets progress to not-programming
                // before rethrowing.
                session = BuildSession(port);
                if (session == null)
                {
                    // No handler matched the device; no work has started, so this only marks the
                    // worker as cancelled.
                    BackgroundWorker.CancelAsync();
                    return false;
                }

                CurrentSession = session;
            }
            catch
            {
                HandleProgress(false);
                throw;
            }

            // if we are here then we have a ProgrammingSession that can handle the requested programming.
            NotifyStatus("Programming.");
            // Progress is set before RunWorkerAsync so listeners see programming begin before any
            // worker progress report arrives.
            HandleProgress(true);
            // Cleared before each run; only OnDoWork sets it, when PerformProgramming returns
            // false.
            LastRunFailed = false;
            BackgroundWorker.RunWorkerAsync(CurrentSession);
            return true;
        }
        /// <summary>
        /// Stops any underway programming. This is an asynchronous method, the actual stopping can take some time.
        /// </summary>
        public bool Stop()
        {
            if (!IsProgramming)
            {
                NotifyStatus("Programming is not underway, so can not stop.");
                return false;
            }
            if (!BackgroundWorker.WorkerSupportsCancellation)
            {
                NotifyStatus("Programming is underway but can not be stopped presently.");
                return false;
            }
            NotifyStatus("Stopping programming.");
            BackgroundWorker.CancelAsync();
            return true;
        }
        /// <summary>
        /// Builds a <see cref="ProgrammingSession"/> for provided <see cref="DeviceProxy"/>.
        /// Returns null if no session could be found.
        /// To use this method, you must first have stored a specification with <see cref="StoreSpecification"/>.
        /// </summary>
        /// <param name="deviceProxy"></param>
        /// <returns></returns>
        private ProgrammingSession BuildSession(DeviceProxy deviceProxy)
        {
            try
            {
                // Handlers are tried in registration order and the first non-null session wins, so
                // an earlier registered handler takes precedence over later ones for the same
                // device.
                var programmingSession =
                    ProgrammableDeviceHandlerRegistry.Instance.All.Select(programmingSessionBuilder => 
                        programmingSessionBuilder.TryBuildProgrammingSession(deviceProxy, memoryBlockProgrammingSpecification)).WhereNotNull().FirstOrDefault();
                if (programmingSession == null)
                {
                    var notFound = $"Failed to identify device handler for {deviceProxy}.";
                    NotifyStatus(notFound);
                    traceSource.TraceEvent(TraceEventType.Error, 0, notFound);
                    return null;
                }
                programmingSession.TraceSource = traceSource;
                programmingSession.StatusListener = ProgrammingStatus;
                // The session gets the worker so it can report progress and check for cancellation
                // itself.
                programmingSession.BackgroundWorker = BackgroundWorker;
                return programmingSession;
            }
            catch (Exception ex)
            {
                var message = $"Failed to build a programming session for {deviceProxy} using {memoryBlockProgrammingSpecification}: {ex.Message}.";
                NotifyStatus(message);
                traceSource.TraceEvent(TraceEventType.Error, 0, message);
                throw;
            }
        }
        /// <summary>
        /// Called on a separate thread.  This is the meat of what we do.
        /// Just attempts to do the programming associated with the current <see cref="ProgrammingSession"/>, using <see cref="ProgrammingSession.PerformProgramming"/>.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            Debug.Assert(e.Argument is ProgrammingSession);
            // A false result counts as a failure rather than a user stop; CancelAsync then makes
            // the completion report it as cancelled.
            if (!((ProgrammingSession)e.Argument).PerformProgramming(e))
            {
                LastRunFailed = true;
                BackgroundWorker.CancelAsync();
            }
        }
        /// <summary>
        /// Called on the main thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled takes precedence, so a failed run reports "Programming cancelled." and
            // LastRunFailed is the only way to tell it from a user stop.
            if (e.Cancelled)
            {
                NotifyStatus("Programming cancelled.");
                traceSource.TraceEvent(TraceEventType.Information, 0, "Programming cancelled.");
            }
            else if (e.Error != null)
            {
                var error = $"Error: {e.Error.Message}";
                NotifyStatus(error);
                traceSource.TraceEvent(TraceEventType.Error, 0, error);
            }
            // Always reports not-programming at the end, whatever the outcome.
            HandleProgress(false);
        }
        /// <summary>
        /// Called on the main thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only non-empty string user states become status text; other user states are ignored.
            if (!string.IsNullOrEmpty(e.UserState as string)) NotifyStatus((string)e.UserState);
            HandleProgress(true, e);
        }
        private void NotifyStatus(string status)
        {
            var progress = ProgrammingStatus;
            if (progress != null) progress.StatusString = string.Format("Programmer status: {0}", status);
        }
        private void HandleProgress(bool isProgramming, ProgressChangedEventArgs progressArgs = null)
        {
            // Without progress arguments the percentage is taken as 0.
            var percent = progressArgs?.ProgressPercentage ?? 0;
            // Flood gate.
            if (isProgramming == lastIsProgramming && percent == lastProgressPercentage) return;
            lastIsProgramming = isProgramming;
            lastProgressPercentage = percent;

            // When there are no arguments an empty 0% event is raised so subscribers are still
            // told of the change.
            RaiseProgressChanged(progressArgs ?? new ProgressChangedEventArgs(0, null));

            var status = ProgrammingStatus;
            if (status != null) status.UpdateProgress(isProgramming, percent);
        }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        private void RaiseProgressChanged(ProgressChangedEventArgs e)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            var progressChanged = ProgressChanged;

            // Event will be null if there are no subscribers
            progressChanged?.Invoke(this, e);
        }
    }
}
