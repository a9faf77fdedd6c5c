using System;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Threading;

namespace Diagnostics
{
    /// <summary>
    /// Analyzes the latency and dispatch time for a DispatcherOperation.
    /// </summary>
    internal sealed class DispatcherOperationInfo : IDisposable
    {
        public const int NotAvailable = -1;

        private readonly static object[] EmptyArgs = new object[0];

        /// <summary>
        /// Accessor to retrieve the DispatcherOperation's private Name property.
        /// </summary>
        private readonly static PropertyInfo NameProperty =
            typeof(DispatcherOperation).GetProperty("Name", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty);

        /// <summary>
        /// BindingFlags.GetProperty plays no part in field lookup. A null result here makes Method
        /// throw on first use.
        /// </summary>
        private readonly static FieldInfo MethodField =
            typeof(DispatcherOperation).GetField("_method", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty);

        #region Variables

        private volatile bool disposed;

        /// <summary>
        /// The wrapped dispatcher operation.
        /// </summary>
        private DispatcherOperation operation;

        #endregion
        #region Constructors

        /// <summary>
        /// High resolution timestamp for when the wrapped operation started executing.
        /// </summary>
        private long? executionStartTimestamp;

        /// <summary>
        /// High resolution timestamp for when the wrapped operation completed.
        /// </summary>
        private long? completedTimestamp;

        /// <summary>
        /// Name of the method invoked by the
        /// dispatcher workload.
        /// </summary>
        private string name;

        /// <summary>
        /// Method invoked by the dispatched workload.
        /// </summary>
        private Delegate method;

        /// <summary>
        /// High resolution timestamps for when the dispatcher operation was instantiated.
        /// </summary>
        public readonly long CreationTimestamp;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="operation">The DispatcherOperation whose latency we want to measure.</param>
        public DispatcherOperationInfo(DispatcherOperation operation)
        {
            // capture the creation time at the very beginning, for the lowest
            // latency error.
            CreationTimestamp = Stopwatch.GetTimestamp();
            PriorityAtExecution = DispatcherPriority.Invalid;
            this.operation = operation;
            // The priority is sampled at construction, so an operation posted at a processed
            // priority gets its pending timestamp straight away.
            UpdatePriority();
            this.operation.Completed += Operation_Completed;
            this.operation.Aborted += Operation_Aborted;
        }

        #endregion

        #region Methods/Functions

        #region Tracked Properties

        /// <summary>
        /// High resolution timestamp for when the operation was raised to a priority that gets processed.
        /// </summary>
        public long? ProcessingPendingTimestamp { get; private set; }

        /// <summary>
        /// Get the name of the dispatcher operation.
        /// </summary>
        public string Name
        {
            get
            {
                ThrowIfDisposed();
                // The reflected value is cached after the first read and cleared on dispose.
                return name ?? (name = (string)NameProperty.GetValue(operation, EmptyArgs));
            }
        }

        /// <summary>
        /// Gets the delegate invoked by the dispatcher operation.
        /// </summary>
        public Delegate Method
        {
            get
            {
                ThrowIfDisposed();
                return method ?? (method = (Delegate)MethodField.GetValue(operation));
            }
        }

        /// <summary>
        /// Gets the delegate object on which we invoked the operation on
        /// </summary>
        public object Target
        {
            get
            {
                ThrowIfDisposed();
                return Method.Target;
            }
        }

        /// <summary>
        /// The status of the dispatcher operation.
        /// </summary>
        public DispatcherOperationStatus Status
        {
            get
            {
                ThrowIfDisposed();
                return operation.Status;
            }
        }

        public DispatcherPriority PriorityAtExecution { get; private set; }

        private void MarkStarted()
        {
            if (executionStartTimestamp.HasValue)
            {
                // Each operation can start and complete only once. A repeat signal throws rather
                // than overwriting the first timestamp.
                throw new InvalidOperationException("Operation already started");
            }
            executionStartTimestamp = Stopwatch.GetTimestamp();
        }

        private void MarkCompleted()
        {
            if (completedTimestamp.HasValue)
            {
                throw new InvalidOperationException("Operation already completed");
            }
            completedTimestamp = Stopwatch.GetTimestamp();
        }

        #endregion

        #region Computed Properties

        /// <summary>
        /// Retrieve the number of stopwatch ticks elapsed since the operation was instantiated.
        /// </summary>
        public long TicksSinceCreation
        {
            get
            {
                ThrowIfDisposed();
                return Stopwatch.GetTimestamp() - CreationTimestamp;
            }
        }

        /// <summary>
        /// <see cref="TicksSinceCreation"/> as milliseconds.
        /// </summary>
        public float MillisecondsSinceCreation => DispatcherExtensions.TicksToMilliseconds(TicksSinceCreation);

        /// <summary>
        /// Stopwatch ticks from the operation becoming pending for processing to its completion, or -1 if unknown.
        /// </summary>
        public long ProcessingTicks
        {
            get
            {
                ThrowIfDisposed();
                if (!completedTimestamp.HasValue || !ProcessingPendingTimestamp.HasValue)
                {
                    // -1 also covers an operation that never reached a processed priority or was
                    // aborted.
                    return -1;
                }
                return completedTimestamp.Value - ProcessingPendingTimestamp.Value;
            }
        }

        /// <summary>
        /// How long the operation took to execute from the time it started to completion, or -1 if unknown.
        /// </summary>
        public long ExecutionTicks
        {
            get
            {
                ThrowIfDisposed();
                if (!completedTimestamp.HasValue || !executionStartTimestamp.HasValue)
                {
                    return -1;
                }
                return completedTimestamp.Value - executionStartTimestamp.Value;
            }
        }

        public float ProcessingMilliseconds
        {
            get
            {
                long _longOrDefault = ProcessingTicks;
                if (_longOrDefault == -1)
                {
                    return -1;
                }
                return DispatcherExtensions.TicksToMilliseconds(_longOrDefault);
            }
        }

        public float ExecutionMilliseconds
        {
            get
            {
                long _longOrDefault = ExecutionTicks;
                if (_longOrDefault == -1)
                {
                    return -1;
                }
                return DispatcherExtensions.TicksToMilliseconds(_longOrDefault);
            }
        }

        #endregion

        #endregion

        #region DispatcherOperation eventhandlers

        public void OnPriorityChanged()
        {
            ThrowIfDisposed();
            UpdatePriority();
        }

        public void OnStarted()
        {
            ThrowIfDisposed();
            MarkStarted();
        }

        private DispatcherPriority lastPriority = DispatcherPriority.Invalid;

        private void UpdatePriority()
        {
            DispatcherPriority priority = operation.Priority;
            // The pending timestamp is set only on the change from a non-processed priority to a
            // processed one. It is cleared when a live operation drops back, and kept once the
            // operation has finished.
            bool flag = DispatcherExtensions.IsRealPriority(priority);
            if (DispatcherExtensions.IsRealPriority(lastPriority))
            {
                if (!flag)
                {
                    switch (Status)
                    {
                        case DispatcherOperationStatus.Aborted:
                        case DispatcherOperationStatus.Completed:
                            break;
                        case DispatcherOperationStatus.Pending:
                        case DispatcherOperationStatus.Executing:
                            ProcessingPendingTimestamp = null;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            else if (flag)
            {
                ProcessingPendingTimestamp = Stopwatch.GetTimestamp();
            }
            lastPriority = priority;
        }

        private void Unsubscribe()
        {
            operation.Completed -= Operation_Completed;
            operation.Aborted -= Operation_Aborted;
        }

        private void Operation_Completed(object sender, EventArgs e)
        {
            // The priority at completion is taken from the last priority seen, not re-read from
            // the operation.
            PriorityAtExecution = lastPriority;
            Unsubscribe();
            MarkCompleted();
        }

        private void Operation_Aborted(object sender, EventArgs e)
        {
            Unsubscribe();
        }

        #endregion

        #region Object overrides

        public override string ToString()
        {
            ThrowIfDisposed();
            string info =
                $"[{Name}][{operation.Priority}][{Target}]";

            switch (Status)
            {
                case DispatcherOperationStatus.Pending:
                    info += $"[posted {MillisecondsSinceCreation}ms ago]";
                    break;
                case DispatcherOperationStatus.Executing:
                    info += "[executing]";
                    break;
                case DispatcherOperationStatus.Completed:
                    info += $"[{ProcessingMilliseconds}ms to complete]";
                    break;
                case DispatcherOperationStatus.Aborted:
                    info += "[aborted]";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (Target is DispatcherTimer timer)
            {
                string callOutInfo = "DispatcherTimer " + info;
                string timerInfo = DispatcherExtensions.GetTickHandlersDescription(timer);
                // An empty string means there is no extra timer detail, so only the one-line
                // summary is returned.
                if (timerInfo != string.Empty)
                {
                    return $"{callOutInfo}\n{timerInfo}";
                }
                return callOutInfo;
            }
            
            return $"DispatcherOperation{info}";
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Unsubscribing before dropping the operation keeps its events from calling
                    // into a disposed instance.
                    Unsubscribe();
                    operation = null;
                    name = null;
                    method = null;
                }
                disposed = true;
            }
        }

        [DebuggerStepThrough]
        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(typeof(DispatcherOperationInfo).ToString());
            }
        }

        #endregion
    }
}
