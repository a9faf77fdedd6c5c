/*
 * Wraps one DispatcherOperation to time it from posting to completion. The constructor stamps the
 * creation time, reads the operation's current priority and subscribes to its Completed and
 * Aborted events. Each later priority change must be reported through UpdatePriority, which starts
 * or clears the "pending" stopwatch as the priority moves between valid and invalid values.
 * Completion stamps the end time and unsubscribes. Name and Method are read once through
 * reflection and then cached. After Dispose every checked accessor throws ObjectDisposedException,
 * because the operation reference has been dropped.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Threading;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1001: TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal sealed class ActivitySettings : IDisposable
    {
        /// <summary>
        /// Sentinel that CompletionTicks and CompletionMilliseconds return when no completion
        /// interval can be computed yet.
        /// </summary>
        public const int NO_TIME = -1;

        private static readonly object[] EmptyArgs = (new object[] { });

        /// <summary>
        /// Looked up once per type and shared by every instance; the value is read from the
        /// non-public Name property of each wrapped operation.
        /// </summary>
        private static readonly PropertyInfo NameProperty = typeof(DispatcherOperation).GetProperty("Name", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty);

        /// <summary>
        /// Reflection handle to the non-public _method field, which holds the delegate the
        /// operation will invoke.
        /// </summary>
        private static readonly FieldInfo MethodField = typeof(DispatcherOperation).GetField("_method", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty);

        private volatile bool _disposed;

        private DispatcherOperation _operation;
        /// <summary>
        /// Stopwatch timestamp that MarkCompleted sets exactly once; null while the operation has
        /// not completed.
        /// </summary>
        private long? _completedTimestamp;

        /// <summary>
        /// Stopwatch timestamp of the latest moment the priority became valid. It is cleared when
        /// the priority turns invalid while the operation is pending or executing, so the
        /// completion time counts only from the last time the operation became eligible to run.
        /// </summary>
        private long? _processingPendingTimestamp;
        private string _name;
        private Delegate _method;
        private DispatcherPriority _priorityAtExecution;
        /// <summary>
        /// Starts as Invalid so that the constructor's first TrackPriorityChange counts a valid
        /// initial priority as a transition to valid and stamps the pending time.
        /// </summary>
        private DispatcherPriority _lastPriority = DispatcherPriority.Invalid;
        public readonly long CreatedTimestamp;

        public long? ProcessingPendingTimestamp { get { return this._processingPendingTimestamp; } private set { this._processingPendingTimestamp = value; } }

        public string Name
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.PropertyInfo.GetValue(System.Object,System.Object[])")]
            get
            {
                this.ThrowIfDisposed();
                // ThrowIfDisposed runs first because Dispose nulls _operation; after the first
                // read the string is served from the cache even if the operation renames itself.
                return this._name ?? (this._name = (string)NameProperty.GetValue(this._operation, EmptyArgs));
            }
        }

        public Delegate Method
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.FieldInfo.GetValue(System.Object)")]
            get
            {
                this.ThrowIfDisposed();
                return this._method ?? (this._method = (Delegate)MethodField.GetValue(this._operation));
            }
        }

        public object Target
        {
            get
            {
                this.ThrowIfDisposed();
                // This is the delegate's Target, so it is null when the method is static, and then
                // ToString never takes the DispatcherTimer branch.
                return this.Method.Target;
            }
        }

        public DispatcherOperationStatus Status
        {
            get
            {
                this.ThrowIfDisposed();
                return this._operation.Status;
            }
        }

        /// <summary>
        /// The DispatcherPriority the operation executed (or started executing) at.
        /// </summary>
        /// <value>DispatcherPriority.Invalid if the operation has not executed yet.</value>
        public DispatcherPriority PriorityAtExecution
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get
            {
                return this._priorityAtExecution;
            }
            private set
            {
                this._priorityAtExecution = value;
            }
        }

        /// <summary>
        /// Records the completion time of the operation.
        /// </summary>
        private void MarkCompleted()
        {
            // Completion may be recorded only once; a second Completed notification throws instead
            // of overwriting the first end time.
            if (this._completedTimestamp.HasValue)
            {
                throw new InvalidOperationException("Operation already completed");
            }
            var now = System.Diagnostics.Stopwatch.GetTimestamp();
            this._completedTimestamp = now;
        }

        public long ElapsedTicks
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get
            {
                this.ThrowIfDisposed();
                // Measured from construction, not from the pending stamp. ToString uses it for the
                // "posted N ms ago" text of pending operations.
                return System.Diagnostics.Stopwatch.GetTimestamp() - this.CreatedTimestamp;
            }
        }

        public long ElapsedMilliseconds
        {
            get { return this.ElapsedTicks.TicksToMilliseconds(); }
        }

        public long CompletionTicks
        {
            get
            {
                this.ThrowIfDisposed();
                // Both stamps are needed. For example, pending at 1,000 and completed at 5,000
                // gives 4,000 ticks; if the priority was invalid when completion came, the pending
                // stamp is null and the result is NO_TIME.
                if (this._completedTimestamp.HasValue && this.ProcessingPendingTimestamp.HasValue)
                {
                    return this._completedTimestamp.Value - this.ProcessingPendingTimestamp.Value;
                }
                return NO_TIME;
            }
        }

        public long CompletionMilliseconds
        {
            get
            {
                var elapsed = this.CompletionTicks;
                // NO_TIME is passed through unconverted, so callers can still tell "unknown" apart
                // from a real value of 0 ms.
                if (elapsed == NO_TIME) return NO_TIME;
                return elapsed.TicksToMilliseconds();
            }
        }

        public void UpdatePriority()
        {
            this.ThrowIfDisposed();
            this.TrackPriorityChange();
        }

        private void TrackPriorityChange()
        {
            // Transition table: invalid to valid stamps the pending time; valid to invalid clears
            // it only for Pending or Executing operations; valid to valid and invalid to invalid
            // change nothing except _lastPriority.
            var priority = this._operation.Priority;
            var isValid = priority.IsValid();
            if (this._lastPriority.IsValid())
            {
                if (!isValid)
                {
                    // No longer valid: a pending or executing operation has to wait until it becomes valid again.
                    switch (this.Status)
                    {
                        case DispatcherOperationStatus.Aborted:
                        case DispatcherOperationStatus.Completed:
                            break;
                        case DispatcherOperationStatus.Pending:
                        case DispatcherOperationStatus.Executing:
                            this.ProcessingPendingTimestamp = null;
                            break;
                        default:
                            // Reached only for a status value outside the four that
                            // DispatcherOperationStatus declares.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            else if (isValid)
            {
                // Became valid, so the operation is now waiting to be processed.
                this.ProcessingPendingTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // Always updated, so the next call compares against the priority seen now.
            this._lastPriority = priority;
        }

        private void Unsubscribe()
        {
            this._operation.Completed -= this.OnCompleted;
            this._operation.Aborted -= this.OnAborted;
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            // Records the last priority that TrackPriorityChange observed, which is only as
            // current as the most recent UpdatePriority call.
            this.PriorityAtExecution = this._lastPriority;
            // Detaches from both events, so no further notification reaches this instance; Aborted
            // also detaches but stamps no completion time.
            this.Unsubscribe();
            this.MarkCompleted();
        }

        private void OnAborted(object sender, EventArgs e)
        {
            this.Unsubscribe();
        }

        public override string ToString()
        {
            this.ThrowIfDisposed();
            // Example of a completed result: "DispatcherOperation[Foo][Normal][MyObj][35ms to
            // complete]"; for a completed operation with no pending stamp the suffix reads "[-1ms
            // to complete]".
            string status = $"[{Name}][{this._operation.Priority}][{this.Target}]";
            switch (this.Status)
            {
                case DispatcherOperationStatus.Pending:
                    status += $"[posted {this.ElapsedMilliseconds}ms ago]";
                    break;
                case DispatcherOperationStatus.Executing:
                    status += "[executing]";
                    break;
                case DispatcherOperationStatus.Completed:
                    status += $"[{this.CompletionMilliseconds}ms to complete]";
                    break;
                case DispatcherOperationStatus.Aborted:
                    status += "[aborted]";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // When the delegate belongs to a DispatcherTimer, the text is labelled as a timer and
            // the timer's Tick handlers are appended on a second line.
            var timer = this.Target as DispatcherTimer;
            if (timer != null)
            {
                var rv = "DispatcherTimer " + status;
                var timerString = ConnectionHelper.DescribeTickHandlers(timer);
                // DescribeTickHandlers returns an empty string when the timer has no Tick
                // handlers, and then no newline is added.
                return timerString != String.Empty ? $"{rv}\n{timerString}" : rv;
            }
            return "DispatcherOperation" + status;
        }

        ~ActivitySettings()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The finalizer path stops here, so a finalized instance never touches the operation
            // or its events.
            if (!disposing) return;
            // Makes repeated Dispose calls harmless; _disposed is volatile so other threads
            // calling ThrowIfDisposed see the flag.
            if (this._disposed) return;
            this._disposed = true;
            this.Unsubscribe();
            this._operation = null;
            this._name = null;
            this._method = null;
        }

        [DebuggerStepThrough]
        private void ThrowIfDisposed()
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException(typeof(ActivitySettings).ToString());
            }
        }

        public ActivitySettings(DispatcherOperation operation)
        {
            // The creation stamp is taken before anything else so ElapsedTicks covers the whole
            // setup; priority is read before subscribing so the pending stamp exists if completion
            // follows quickly.
            this.CreatedTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            this.PriorityAtExecution = DispatcherPriority.Invalid;
            this._operation = operation;
            this.TrackPriorityChange();
            this._operation.Completed += this.OnCompleted;
            this._operation.Aborted += this.OnAborted;
        }
    }
}
