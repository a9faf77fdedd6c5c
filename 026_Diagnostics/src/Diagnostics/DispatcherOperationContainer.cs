using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Threading;

namespace Diagnostics
{
    /// <summary>
    ///     Keep a track on a DispatcherOperation instance after start.  Starting of a DispatcherOperation object is
    ///     optional but completion of one is mandatory, since it gets recycled after completion-ish.
    ///     This class allows the instance to be referenced after completion and a lot of good information can still be
    ///     obtained.
    /// </summary>
    internal sealed class DispatcherOperationContainer : IDisposable
    {
        /// <summary>
        /// Shared empty argument array, reused for every reflection call.
        /// </summary>
        private static readonly object[] EmptyArgs = new object[0]; // placeholder for reflection calls
        /// <summary>
        /// Reflection on non-public members of DispatcherOperation. If a framework build lacks
        /// them, these fields are null and Name or Method throws.
        /// </summary>
        private static readonly PropertyInfo NameProperty =
            typeof(DispatcherOperation).GetProperty("Name",
                                                     BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty);

        private static readonly FieldInfo MethodField =
            typeof(DispatcherOperation).GetField("_method",
                                                  BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty);

        public readonly long CreationTimestamp;
        private volatile bool disposed;
        private DispatcherOperation operation;

        private long? startTimestamp;
        private long? completedTimestamp;
        private string cachedName;
        private Delegate cachedMethod;

        private long? processingPendingTimestamp;
        public const int NotAvailable = -1;
        private DispatcherPriority priorityAtExecution = DispatcherPriority.Invalid;
        private DispatcherPriority lastPriority = DispatcherPriority.Invalid;

        public DispatcherOperationContainer(DispatcherOperation operation)
        {
            // Taken first, so the age of the operation counts from when it was wrapped.
            CreationTimestamp = Stopwatch.GetTimestamp();
                // Record the birth of this instance - ALWAYS need this. Rest of the fields are optional
            PriorityAtExecution = DispatcherPriority.Invalid;
            this.operation = operation;
            // Records the starting priority, so a later Poll can see a change from inactive to
            // running.
            PollPriority();
            // Allow us to eavesdrop on completion or aborting, WITHOUT locking this collection
            this.operation.Completed += Operation_Completed;
            this.operation.Aborted += Operation_Aborted;
        }

        /// <summary>
        ///     Keep in mind that these values will be only set if an operation was run at the moment of timestamping (by the
        ///     ScheduleTracker)
        ///     So currently work around is to Dispose an operation only if any of these values are not -1
        /// </summary>
        public long? ProcessingPendingTimestamp
        {
            get { return processingPendingTimestamp; }
            private set { processingPendingTimestamp = value; }
        }

        public string Name
        {
            get
            {
                ThrowIfDisposed();
                // Read once and cached, so the value is still available after the operation has
                // been recycled.
                return cachedName ?? (cachedName = (string)NameProperty.GetValue(operation, EmptyArgs));
            }
        }

        // Get method for later use and cache it
        public Delegate Method
        {
            get
            {
                ThrowIfDisposed();
                return cachedMethod ?? (cachedMethod = (Delegate)MethodField.GetValue(operation));
            }
        }

        public object Target
        {
            get
            {
                ThrowIfDisposed();
                return Method.Target;
            }
        }

        public DispatcherOperationStatus Status
        {
            get
            {
                ThrowIfDisposed();
                return operation.Status;
            }
        }

        public DispatcherPriority PriorityAtExecution
        {
            get { return priorityAtExecution; }
            private set { priorityAtExecution = value; }
        }

        private void Start()
        {
            if (startTimestamp != null) throw new InvalidOperationException("Operation already started");
            startTimestamp = Stopwatch.GetTimestamp();
        }

        private void Complete()
        {
            if (completedTimestamp != null) throw new InvalidOperationException("Operation already completed");
            completedTimestamp = Stopwatch.GetTimestamp();
        }

        public long AgeInTicks
        {
            get
            {
                ThrowIfDisposed();
                return Stopwatch.GetTimestamp() - CreationTimestamp;
            }
        }

        public float AgeInMs
        {
            get { return AgeInTicks.TicksToMilliseconds(); }
        }

        public long ProcessingTicks
        {
            get
            {
                ThrowIfDisposed();
                // -1 means it is not known yet: either the operation has not completed or pending
                // processing was never seen.
                if (completedTimestamp == null || ProcessingPendingTimestamp == null)
                    return -1;
                // It makes no sense to return negative numbers, so -1 is reserved as an error indicator, the error being incomplete information
                return completedTimestamp.Value - ProcessingPendingTimestamp.Value;
            }
        }

        public long ExecutionTicks
        {
            get
            {
                ThrowIfDisposed();
                // -1 unless MarkStarted was called and the Completed event has fired.
                if (completedTimestamp == null || startTimestamp == null) return -1; // The operation did not end or did not start
                return completedTimestamp.Value - startTimestamp.Value;
            }
        }

        // In milliseconds
        public float ProcessingTimeInMs
        {
            get
            {
                var fuzz = ProcessingTicks; // The operation really started
                // The -1 marker is passed through unchanged instead of being converted to
                // milliseconds.
                if (fuzz == -1) return fuzz; // See comment above ProcessingTicks
                return fuzz.TicksToMilliseconds();
            }
        }

        public float ExecutionTimeInMs
        {
            get
            {
                var fuzz = ExecutionTicks;
                if (fuzz == -1)
                {
                    return fuzz; // See comment above ProcessingTicks
                }
                return fuzz.TicksToMilliseconds();
            }
        }

        // Poll the priority of a dispatcher operation
        public void Poll()
        {
            ThrowIfDisposed();
            PollPriority();
        }

        /// <summary>
        /// Can be called only once; a second call throws InvalidOperationException.
        /// </summary>
        public void MarkStarted()
        {
            ThrowIfDisposed();
            Start();
        }

        private void PollPriority() //if previously executed, aborted or completed, set flag to off and poll
        {
            var priority = operation.Priority; // cache
            var currentRunning = priority.IsRunning();
            // A move from running to not running while still Pending or Executing drops the
            // pending timestamp. A move from not running to running sets it.
            if (lastPriority.IsRunning())
            {
                if (!currentRunning)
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
                            // Any status outside the four known values throws.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            else
            {
                if (currentRunning)
                {
                    //started executing
                    ProcessingPendingTimestamp = Stopwatch.GetTimestamp();
                }
            }
            lastPriority = priority;
        }

        private void Unsubscribe() //Basically, we're not even monitoring anymore
        {
            operation.Completed -= Operation_Completed;
            operation.Aborted -= Operation_Aborted;
        }

        private void Operation_Completed(object sender, EventArgs e)
        {
            // The last polled priority, not the priority at the moment of completion.
            PriorityAtExecution = lastPriority;
            Unsubscribe();
            // Complete throws if Completed fires twice. Unsubscribe runs first, so the event is
            // detached either way.
            Complete();
        }

        private void Operation_Aborted(object sender, EventArgs e)
        {
            Unsubscribe();
        }

        public override string ToString()
        {
            ThrowIfDisposed();

            var str = string.Format("[{0}][{1}][{2}]", Name, operation.Priority, Target);

            switch (Status)
            {
                case DispatcherOperationStatus.Pending:
                    str += string.Format("[posted {0}ms ago]", AgeInMs);
                    break;
                case DispatcherOperationStatus.Executing:
                    str += "[executing]";
                    break;
                case DispatcherOperationStatus.Completed:
                    str += string.Format("[{0}ms to complete]", ProcessingTimeInMs);
                    break;
                case DispatcherOperationStatus.Aborted:
                    str += "[aborted]";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var timer = Target as DispatcherTimer;
            if (timer != null) //Not : is DispatcherTimer, as this is an assignment
            {
                var msg = "DispatcherTimer " + str;
                var invocation = timer.GetTickHandlers();
                // Timer handler details go on a second line, when there are any.
                return invocation == string.Empty ? msg : string.Format("{0}\n{1}", msg, invocation);
            }
            return "DispatcherOperation" + str;
        }

        ~DispatcherOperationContainer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Only an explicit Dispose does any work, and a second call does nothing.
            if (!disposing || disposed) return;
            disposed = true;
            Unsubscribe();
            // Ensure this instance will never be polled again for optimal performance
            operation = null;
            // Release cache to free memory for the the garbage collector
            cachedName = null;
            cachedMethod = null;
        }

        [DebuggerStepThrough]
        private void ThrowIfDisposed()
        {
            // Every public accessor checks this first, because operation is null after Dispose.
            if (disposed) throw new ObjectDisposedException(typeof(DispatcherOperationContainer).ToString());
        }
    }

    /// <summary>
    ///     The sanctity of DispatcherOperation itself can't be tampered with (for good reasons). Let's keep a list ourselves.
    ///     These operations should really have been built into System.Windows.Threading.DispatcherObject like:
    ///     SetProcessingPriority, GetProcessingTime etc.
    /// </summary>
    internal static class DispatcherExtensions
    {
        /// <summary>
        /// Reads the private backing field of the Tick event. A null result here would make
        /// GetTickHandlers throw.
        /// </summary>
        private static readonly FieldInfo TickField = typeof(DispatcherTimer).GetField("Tick",
                                                                                          BindingFlags.NonPublic | BindingFlags.Instance);

        // This extension method fetches the callback function for a DispatcherTimer instance
        public static string GetTickHandlers(this DispatcherTimer timer)
        {
            var handlers = (MulticastDelegate) TickField.GetValue(timer);
            if (handlers == null) return string.Empty;
            var list = handlers.GetInvocationList();
            var hCount = list.Length;
            var description = new System.Text.StringBuilder();
            if (hCount <= 0)
                return description.ToString(); // should never happen, just to be safe.
            var invocation = list[0];
            description.Append("    {")
                       .Append(invocation.Target)
                       .Append(", ")
                       .Append(invocation.Method)
                       .Append("}");
            // Shows only the first handler, followed by a count of the others.
            if (hCount > 1)
                description.Append(" + ").Append(hCount - 1).Append(" more\n");
            return description.ToString();
        }

        public static float TicksToMilliseconds(this long ticks)
        {
            // Converts Stopwatch timestamp ticks, not TimeSpan ticks. Example: 3,000,000 ticks at
            // a frequency of 10,000,000 gives 300 ms.
            return (float) (ticks*1000.0)/Stopwatch.Frequency;
        }

        public static bool IsRunning(this DispatcherPriority priority)
        {
            // Every priority except Invalid and Inactive counts as running.
            switch (priority)
            {
                case DispatcherPriority.Invalid:
                case DispatcherPriority.Inactive:
                    return false;
            }
            return true;
        }

        public static string GetFullMethodName(this System.Diagnostics.StackFrame frame)
        {
            var method = frame.GetMethod();
            var methodName = method.Name;
            var type = method.DeclaringType;
            // Falls back to the bare method name when the method has no declaring type.
            return type != null ? type.FullName + "." + methodName : methodName;
        }
    }
}
