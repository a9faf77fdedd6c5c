using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// The Assigner manages sets of Functions and Controls, and supports assignations between Controls and Functions.
    /// Assigner users are given "AssignableFunction" and "AssignableControl"
    /// objects from the Assigner in order to perform the assignation.
    /// </summary>
    public abstract class Assigner : IAssignerInternals
    {
        /// <summary>
        /// The Trace source object for the Assigner.
        /// </summary>
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("Assigner", SourceLevels.Information);

        /// <summary>
        /// Fires when the Assigner says something
        /// Posting to the event will result in the  message being echoed on the AssignerStatus for all surfaces.
        /// </summary>
        private EventHandler<MsgEventArgs> messageEvent;

        /// <summary>
        /// Reader-writer lock guarding the control dictionary.
        /// </summary>
        private readonly ReaderWriterLockSlim controlDictionaryLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Reader-writer lock guarding the function dictionary.
        /// </summary>
        private readonly ReaderWriterLockSlim functionDictionaryLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Keeps track of added controls, indexed by ControlId.HashU64.
        /// </summary>
        private readonly Dictionary<ulong, AssignerControl> controlDictionary;

        /// <summary>
        /// Keeps track of added functions, indexed by FunctionId.HashU64.
        /// </summary>
        private readonly Dictionary<ulong, AssignerFunction> functionDictionary;

        /// <summary>
        /// Set of all function names (so duplicate names can be detected).
        /// </summary>
        private readonly HashSet<string> deprecatedFunctionNames;

        /// <summary>
        /// The total time taken by recorded assign requests, in stopwatch ticks.
        /// </summary>
        private long totalPerformanceTime;

        /// <summary>
        /// The count of assign by name requests made.
        /// </summary>
        private int totalRequests;

        /// <summary>
        /// The one and only global instance of the assigner.
        /// </summary>
        private static Assigner theOneAndOnlyAssigner;

        /// <summary>
        /// The latency manager, or null if none is installed.
        /// </summary>
        private readonly IAssignerLatencyManager latencyManager;

        /// <summary>
        /// The special NoFunction that indicates that a control is Not Assigned.
        /// </summary>
        private readonly AssignableFunction noFunction;

        /// <summary>
        /// The queue of assignment requests that have been queued for deferred assignment.
        /// </summary>
        private List<DeferredRequest> deferredRequestQueue = new List<DeferredRequest>();

        /// <summary>
        /// Locks the deferredRequestQueue and signifies if deferral is active.
        /// </summary>
        private readonly object deferredRequestQueueLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Assigner"/> class.
        /// Only one instance may be created.
        /// </summary>
        /// <param name="controlDictionarySize">
        /// The initial capacity of the control dictionary, so that it can be of sufficient capacity to avoid
        /// reallocating memory.
        /// </param>
        /// <param name="functionDictionarySize">
        /// The initial capacity of the function dictionary, so that it can be of sufficient capacity to avoid
        /// reallocating memory.
        /// </param>
        /// <param name="latencyManager">
        /// Keeps track of latency (time from user to control and back).
        /// </param>
        /// <param name="singleThreadInput">
        /// If true, then only one thread will be making Assigner calls / processing Status events and we
        /// will be optimized for this scenario (i.e. no lock contention).
        /// </param>
        protected Assigner(int controlDictionarySize, int functionDictionarySize, IAssignerLatencyManager latencyManager = null, bool singleThreadInput = false)
        {
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Creating instance of Assigner...");

            // Only one instance may exist. TheAssigner hands out the last one built, so a second
            // construction would replace it.
            PriroraAssert.Assert(theOneAndOnlyAssigner == null);

            // When only one thread makes calls, AssignableFunction is told to reduce its domain,
            // to avoid lock contention.
            if (singleThreadInput)
            {
                AssignableFunction.EnableSingleThreading();
            }

            this.latencyManager = latencyManager;

            // Commands are registered before the dictionaries exist. A command run at that point
            // would see null dictionaries.
            this.AddInterpreterCommands();

            this.controlDictionary = new Dictionary<ulong, AssignerControl>(controlDictionarySize);
            this.functionDictionary = new Dictionary<ulong, AssignerFunction>(functionDictionarySize);
            this.deprecatedFunctionNames = new HashSet<string>();

            // The instance is published before the LED functions below are created, because their
            // construction may reach the assigner through TheAssigner.
            theOneAndOnlyAssigner = this;

            this.noFunction = new AssignotronFunction();

            // This installs the fixed Led off and Led on functions.
            // ReSharper disable ObjectCreationAsStatement
            
            new ReadonlyLedAssignerFunction("LedOff", AssignerRegularity.PerAssigner, 0, 0, LedStatus.Off);
            // These objects are not kept. They are created only for their construction side
            // effect, which registers the fixed LED functions.
            new ReadonlyLedAssignerFunction("LedOn", AssignerRegularity.PerAssigner, 0, 0, LedStatus.On);

            // ReSharper restore ObjectCreationAsStatement

            LifetimeManagement.OnEndInit += this.InvokeDeferredAssignments;
        }

        /// <summary>
        /// Fires when the Assigner decides to notify the system of something.
        /// The source is not sent.
        /// </summary>
        public event EventHandler<MsgEventArgs> AssignerStatusEvent
        {
            add
            {
                EventHandler<MsgEventArgs> prev;
                // Lock-free add. The combined delegate is swapped in only if the field still holds
                // the value it was built from. Otherwise the loop retries with the value another
                // thread stored, so no concurrent subscription is lost.
                EventHandler<MsgEventArgs> cur = this.messageEvent;
                do
                {
                    prev = cur;
                    EventHandler<MsgEventArgs> newEv = (EventHandler<MsgEventArgs>)Delegate.Combine(prev, value);
                    cur = Interlocked.CompareExchange(ref this.messageEvent, newEv, prev);
                }
                while (cur != prev);
            }

            remove
            {
                EventHandler<MsgEventArgs> prev;
                // Mirror of add: Delegate.Remove is retried under compare-exchange until no other
                // thread has changed the field in between.
                EventHandler<MsgEventArgs> cur = this.messageEvent;
                do
                {
                    prev = cur;
                    EventHandler<MsgEventArgs> newEv = (EventHandler<MsgEventArgs>)Delegate.Remove(prev, value);
                    cur = Interlocked.CompareExchange(ref this.messageEvent, newEv, prev);
                }
                while (cur != prev);
            }
        }

        /// <summary>
        /// Gets the location of this Assigner.
        /// </summary>
        public abstract ServerLocation Location { get; }

        /// <summary>
        /// Looks up an AssignableFunction by its id and location.
        /// </summary>
        /// <param name="functionId">Name of the function in the assigner.</param>
        /// <param name="functionLocation">Where the function comes from.</param>
        /// <returns>The function found, or null if it could not be found.</returns>
        protected internal abstract AssignableFunction FindFunction(FunctionId functionId, AssignerFunctionLocation functionLocation);

        /// <summary>
        /// Compatibility method for handling LifetimeManagement.OnEndInit
        /// </summary>
        /// <param name="sender">Sender e.g. LifetimeManagement.</param>
        /// <param name="e">Event arguments (not specified when this is triggered).</param>
        private void InvokeDeferredAssignments(object sender, EventArgs e) 
            => this.ProcessDeferredAssignments();

        /// <summary>
        /// Return the single instance of the Assigner object.
        /// </summary>
        public static Assigner TheAssigner => theOneAndOnlyAssigner;

        /// <summary>
        /// Gets the special "NoFunction" AssignableFunction object, used for Controls whose function is not assigned.
        /// </summary>
        public AssignableFunction NoFunction => this.noFunction;

        /// <summary>
        /// Posts a message to the AssignerStatus handler.
        /// </summary>
        /// <param name="message">Message to send.</param>
        protected void ReportStatus(MsgEventArgs message)
        {
            // The null-conditional reads the field once, so a handler removed concurrently cannot
            // cause a null call. With no subscribers the message is dropped.
            this.messageEvent?.Invoke(this, message);
        }

        /// <summary>
        /// Adds the Control to the collection of Controls.
        /// Errors if a control with the given ControlId has already been added.
        /// </summary>
        /// <param name="control">New control to add.</param>
        internal void AddControl(AssignerControl control)
        {
            // The duplicate check is done under the write lock, but the throw happens after the
            // lock is released. This way the exception never leaves the lock held.
            bool existingControl;
            ulong key = control.Id.HashU64;
            this.controlDictionaryLock.EnterWriteLock();
            try
            {
                existingControl = this.controlDictionary.ContainsKey(key);
                if (!existingControl)
                {
                    this.controlDictionary.Add(key, control);
                }
                else
                {
                    AssignerControl existing = this.controlDictionary[key];
                    // The existing and the new control are both traced with a stack trace before
                    // throwing, so the two registrations can be compared.
                    Tracer.TraceEvent(TraceEventType.Error, 0, "allControls already contains key {0}", key);
                    Tracer.TraceEvent(TraceEventType.Error, 0, "registered control is {0}", existing);
                    Tracer.TraceEvent(TraceEventType.Error, 0, "new control is {0}", control);

                    Tracer.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally
            {
                this.controlDictionaryLock.ExitWriteLock();
            }

            if (existingControl)
            {
                throw new InvalidOperationException("Attempt to add a duplicate control to the assigner! " + control);
            }
        }

        /// <summary>
        /// Removes the control from the assigner.
        /// Looks up the control by the hash of its Id.
        /// Errors if the control has not been added.
        /// </summary>
        /// <param name="control">Control to remove.</param>
        internal void RemoveControl(AssignerControl control)
        {
            // The key is the 64-bit hash of the id. Two different ids with the same hash count as
            // the same control.
            bool hasExistingControl;
            ulong key = control.Id.HashU64;
            this.controlDictionaryLock.EnterWriteLock();
            try
            {
                hasExistingControl = this.controlDictionary.ContainsKey(key);
                if (hasExistingControl)
                {
                    this.controlDictionary.Remove(key);
                }
            }
            finally
            {
                this.controlDictionaryLock.ExitWriteLock();
            }

            if (!hasExistingControl)
            {
                throw new InvalidOperationException("Attempt to remove a non-registered Control from the assigner! " + control);
            }
        }

        /// <summary>
        /// Adds the Function to the collection of Functions.
        /// Errors if a function with the given FunctionId has already been added, or its name has been deprecated.
        /// </summary>
        /// <param name="function">New function to add.</param>
        internal void AddFunction(AssignerFunction function)
        {
            bool existingFunction;
            ulong key = function.Id.HashU64;

            // The deprecated-name check comes before any change to the dictionary, so a rejected
            // function leaves no trace in the assigner.
            lock (this.deprecatedFunctionNames)
            {
                if (this.deprecatedFunctionNames.Contains(function.Id.Name))
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0, "Cannot add a Function called \"{0}\" to the Assigner as the name has been used before.", function.Id.Name);
                    Tracer.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                    throw new InvalidOperationException("Attempt to add a Function with a deprecated name to the assigner! " + function);
                }
            }

            this.functionDictionaryLock.EnterWriteLock();
            try
            {
                existingFunction = this.functionDictionary.ContainsKey(key);
                if (!existingFunction)
                {
                    this.functionDictionary.Add(key, function);

                    // The service hook runs while the function write lock is held. The lock
                    // supports recursion, so an override can look functions up again on this
                    // thread.
                    this.InformServiceOfNewFunction(function);
                }
                else
                {
                    AssignerFunction existing = this.functionDictionary[key];
                    Tracer.TraceEvent(TraceEventType.Error, 0, "allfunctions already contains key {0}", key);
                    Tracer.TraceEvent(TraceEventType.Error, 0, "registered function is {0}", existing);
                    Tracer.TraceEvent(TraceEventType.Error, 0, "new function is {0}", function);
                    Tracer.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally
            {
                this.functionDictionaryLock.ExitWriteLock();
            }

            if (existingFunction)
            {
                throw new InvalidOperationException("Attempt to add a duplicate function to the assigner! " + function);
            }
        }

        /// <summary>
        /// Allow derived classes to put the function onto the service for use by others.
        /// </summary>
        /// <param name="newFunction">The newly constructed function that was added into the assigner's function dictionary.</param>
        protected virtual void InformServiceOfNewFunction(AssignerFunction newFunction)
        {
        }

        /// <summary>
        /// Removes the Function from the assigner.
        /// Looks up the Function by the hash of its Id.
        /// Errors if the Function has not been added.
        /// </summary>
        /// <param name="function">Function to remove.</param>
        internal void RemoveFunction(AssignerFunction function)
        {
            // Removing a function does not add its name to the deprecated set; that happens only
            // through DeprecateFunctionName.
            bool existingFunction;
            ulong key = function.Id.HashU64;
            this.functionDictionaryLock.EnterWriteLock();
            try
            {
                existingFunction = this.functionDictionary.ContainsKey(key);
                if (existingFunction)
                {
                    this.functionDictionary.Remove(key);
                }
            }
            finally
            {
                this.functionDictionaryLock.ExitWriteLock();
            }

            if (!existingFunction)
            {
                throw new InvalidOperationException("Attempt to remove a non-registered function from the assigner! " + function);
            }
        }

        /// <summary>
        /// Prohibits and re-use (by adding) of the the name to the list of known function names.
        /// </summary>
        /// <param name="name">Name to be deprecated.</param>
        public void DeprecateFunctionName(string name)
        {
            lock (this.deprecatedFunctionNames)
            {
                // Adding a name twice is harmless, because the set ignores duplicates. A function
                // already registered under the name stays registered.
                this.deprecatedFunctionNames.Add(name);
            }
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the Control and Function objects.
        /// </summary>
        /// <param name="control">An object of type AssignableControl.</param>
        /// <param name="function">An object of type AssignableFunction.</param>
        public void Assign(AssignableControl control, AssignableFunction function)
        {
            control.SetFunction(function);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the ControlId and the Function name.
        /// Failure to find the Control or Function will trigger queueing of the request and later another assignment
        /// attempt will be made when initialization has ended.
        /// </summary>
        /// <param name="controlId">The name of the Control to be assigned.</param>
        /// <param name="controlLocation">Specifies where the Control comes from.</param>
        /// <param name="functionName">The name part of the name of the AssignableFunction to be assigned.</param>
        /// <param name="functionRegularity">The regularity part of the name of the AssignableFunction to be assigned.</param>
        /// <param name="functionRegular">The multi-dimension regular part of the name of the AssignableFunction to be assigned.</param>
        /// <param name="functionIndex">The index of the Function to be assigned.</param>
        /// <param name="functionLocation">Specifies where the Function comes from.</param>
        public void AssignByName(
            ControlId controlId,
            AssignerControlLocation controlLocation,
            string functionName,
            AssignerRegularity functionRegularity,
            int functionRegular,
            int functionIndex,
            AssignerFunctionLocation functionLocation)
        {
            this.AssignById(
                controlId,
                controlLocation,
                new FunctionId(functionName, functionRegularity, functionRegular, functionIndex),
                functionLocation);
        }

        /// <summary>
        /// Make an assignation between a Control object and a Function given the Control object and the Function name.
        /// </summary>
        /// <param name="control">An object of type AssignableControl that represents the Control to be assigned.</param>
        /// <param name="functionName">The name part of the name of the Function to be assigned.</param>
        /// <param name="functionRegularity">The regularity part of the name of the AssignableFunction to be assigned.</param>
        /// <param name="functionRegular">The multi-dimension regular part of the name of the AssignableFunction to be assigned.</param>
        /// <param name="functionIndex">The index of the Function to be assigned.</param>
        /// <param name="functionLocation">Specifies where the Function comes from.</param>
        public void AssignByName(
            AssignableControl control,
            string functionName,
            AssignerRegularity functionRegularity,
            int functionRegular,
            int functionIndex,
            AssignerFunctionLocation functionLocation)
        {
            this.AssignById(
                control,
                new FunctionId(functionName, functionRegularity, functionRegular, functionIndex),
                functionLocation);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the Control name and the FunctionId.
        /// </summary>
        /// <param name="controlName">The name part of the name of the AssignableControl to be assigned.</param>
        /// <param name="controlRegularity">The regularity part of the name of the AssignableControl to be assigned.</param>
        /// <param name="controlRegular">Additional dimension for regular symbols.</param>
        /// <param name="controlIndex">The index of the AssignableControl to be assigned.</param>
        /// <param name="controlLocation">Specifies where the AssignableControl comes from.</param>
        /// <param name="functionId">The name of the Function to be assigned.</param>
        /// <param name="functionLocation">Specifies where the Function comes from.</param>
        public void AssignByName(
            string controlName,
            AssignerRegularity controlRegularity,
            int controlRegular,
            int controlIndex,
            AssignerControlLocation controlLocation,
            FunctionId functionId,
            AssignerFunctionLocation functionLocation)
        {
            this.AssignById(
                new ControlId(controlName, controlRegularity, controlRegular, controlIndex),
                controlLocation,
                functionId,
                functionLocation);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the Control name and the AssignableFunction object.
        /// </summary>
        /// <param name="controlName">The name part of the name of the AssignableControl to be assigned.</param>
        /// <param name="controlRegularity">The regularity part of the name of the AssignableControl to be assigned.</param>
        /// <param name="controlRegular">The multi-dimension regular name.</param>
        /// <param name="controlIndex">The index of the AssignableControl to be assigned.</param>
        /// <param name="controlLocation">Specifies where the AssignableControl comes from.</param>
        /// <param name="function">The AssignableFunction to be assigned.</param>
        public void AssignByName(
            string controlName,
            AssignerRegularity controlRegularity,
            int controlRegular,
            int controlIndex,
            AssignerControlLocation controlLocation,
            AssignableFunction function)
        {
            this.AssignById(
                new ControlId(controlName, controlRegularity, controlRegular, controlIndex),
                controlLocation,
                function);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the Control name and other information.
        /// </summary>
        /// <param name="controlName">The name part of the name of the AssignableControl to be assigned.</param>
        /// <param name="controlRegularity">The regularity part of the name of the AssignableControl to be assigned.</param>
        /// <param name="controlRegular">The multi-dimension regular name.</param>
        /// <param name="controlLocation">Specifies where the AssignableControl comes from.</param>
        /// <param name="functionName">The name part of the name of the Function to be assigned.</param>
        /// <param name="functionRegularity">The regularity part of the name of the Function to be assigned.</param>
        /// <param name="functionRegular">The multi-dimension regular part of the name of the Function to be assigned.</param>
        /// <param name="functionLocation">Specifies where the Function comes from.</param>
        public void AssignByName(
            string controlName,
            AssignerRegularity controlRegularity,
            int controlRegular,
            AssignerControlLocation controlLocation,
            string functionName,
            AssignerRegularity functionRegularity,
            int functionRegular,
            AssignerFunctionLocation functionLocation)
        {
            // Index 0 is used for both the control and the function when no index is given.
            this.AssignByName(
                controlName,
                controlRegularity,
                controlRegular,
                0,
                controlLocation,
                functionName,
                functionRegularity,
                functionRegular,
                0,
                functionLocation);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the Control and Function names and other information.
        /// </summary>
        /// <param name="controlName">The name part of the name of the AssignableControl to be assigned.</param>
        /// <param name="controlRegularity">The regularity part of the name of the AssignableControl to be assigned.</param>
        /// <param name="controlRegular">The multi-dimension regular name.</param>
        /// <param name="controlIndex">The index of the AssignableControl to be assigned.</param>
        /// <param name="controlLocation">Specifies where the AssignableControl comes from.</param>
        /// <param name="functionName">The name part of the name of the Function to be assigned.</param>
        /// <param name="functionRegularity">The regularity part of the name of the Function to be assigned.</param>
        /// <param name="functionRegular">The multi-dimension regular name.</param>
        /// <param name="functionIndex">The index of the Function to be assigned.</param>
        /// <param name="functionLocation">Specifies where the Function comes from.</param>
        public void AssignByName(
            string controlName,
            AssignerRegularity controlRegularity,
            int controlRegular,
            int controlIndex,
            AssignerControlLocation controlLocation,
            string functionName,
            AssignerRegularity functionRegularity,
            int functionRegular,
            int functionIndex,
            AssignerFunctionLocation functionLocation)
        {
            this.AssignById(
                new ControlId(controlName, controlRegularity, controlRegular, controlIndex),
                controlLocation,
                new FunctionId(functionName, functionRegularity, functionRegular, functionIndex),
                functionLocation);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the ControlId and FunctionId objects.
        /// </summary>
        /// <param name="controlId">Name of the control in the assigner.</param>
        /// <param name="controlLocation">Where the control comes from.</param>
        /// <param name="functionId">Name of the function in the assigner.</param>
        /// <param name="functionLocation">Where the function comes from.</param>
        public void AssignById(
            ControlId controlId,
            AssignerControlLocation controlLocation,
            FunctionId functionId,
            AssignerFunctionLocation functionLocation)
        {
            this.AssignByIdOrByReference(controlId, controlLocation, functionId, functionLocation);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function, using a control object and a FunctionId.
        /// </summary>
        /// <param name="control">The control to assign.</param>
        /// <param name="functionId">Name of the function in the assigner.</param>
        /// <param name="functionLocation">Where the function comes from.</param>
        public void AssignById(
            AssignableControl control,
            FunctionId functionId,
            AssignerFunctionLocation functionLocation)
        {
            // A control passed as an object is always treated as Local.
            this.AssignByIdOrByReference(control.Id, AssignerControlLocation.Here, functionId, functionLocation, control);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the ControlId and a function object.
        /// </summary>
        /// <param name="controlId">Name of the control in the assigner.</param>
        /// <param name="controlLocation">Where the control comes from.</param>
        /// <param name="function">The function to assign.</param>
        public void AssignById(
            ControlId controlId,
            AssignerControlLocation controlLocation,
            AssignableFunction function)
        {
            // A function passed as an object is always treated as Local.
            this.AssignByIdOrByReference(controlId, controlLocation, function.Id, AssignerFunctionLocation.Here, null, function);
        }

        /// <summary>
        /// Make an assignation between a Control and a Function given the ControlId and FunctionId objects.
        /// This method is the one that all the overloads ultimately delegate to, and so can be overloaded to change
        /// default behaviors.
        /// </summary>
        /// <param name="controlId">Name of the control in the assigner.</param>
        /// <param name="controlLocation">Where the control comes from.</param>
        /// <param name="functionId">Name of the function in the assigner.</param>
        /// <param name="functionLocation">Where the function comes from.</param>
        /// <param name="control">The control object to assign (instead of controlId).</param>
        /// <param name="assignableFunction">The Function object if it is available.</param>
        protected virtual void AssignByIdOrByReference(
            ControlId controlId,
            AssignerControlLocation controlLocation,
            FunctionId functionId,
            AssignerFunctionLocation functionLocation,
            AssignableControl control = null,
            AssignableFunction assignableFunction = null)
        {
            try
            {
                // A supplied control object takes precedence over the id lookup. When a control
                // object is passed, the id is only used for tracing and for a deferred retry.
                AssignableControl theControl = control ?? this.FindControl(controlId);
                if (theControl != null)
                {
                    // A supplied function object skips the lookup. Only a missing object makes the
                    // abstract FindFunction run with the given location.
                    AssignableFunction function = assignableFunction ?? this.FindFunction(functionId, functionLocation);
                    if (function != null)
                    {
                        this.Assign(theControl, function);
                    }
                    else
                    {
                        // Defer assignment until function is found.
                        this.DeferAssignmentPendingFunction(
                            controlId,
                            controlLocation,
                            functionId,
                            functionLocation,
                            control);
                    }
                }
                else
                {
                    // Defer assignment until control is found.
                    this.DeferAssignmentPendingControl(
                        controlId,
                        controlLocation,
                        functionId,
                        functionLocation,
                        assignableFunction);
                }
            }
            catch (Exception e)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "AssignById FAILED assigning Function:[{0} {1}] -> Control[{2} {3}]", functionId, functionLocation, controlId, controlLocation);
                Tracer.TraceEvent(TraceEventType.Error, 0, "{0}", e);

                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Records the time taken to make the current call to Assign, and increment request count.
        /// </summary>
        /// <param name="startTime">Time that current call to Assign began, measured in system ticks.</param>
        protected void RecordAssignMetrics(long startTime)
        {
            // Both values are stopwatch ticks. Updating them with Interlocked keeps concurrent
            // callers from losing each other's totals, although the two counters are not updated
            // together atomically.
            long delta = Stopwatch.GetTimestamp() - startTime;
            Interlocked.Add(ref this.totalPerformanceTime, delta);
            Interlocked.Increment(ref this.totalRequests);
        }

        /// <summary>
        /// Finds the control.
        /// </summary>
        /// <param name="controlId">The identifier for the given control.</param>
        /// <returns>The assigner control, or null if not found.</returns>
        protected AssignerControl FindControl(ControlId controlId)
        {
            this.controlDictionaryLock.EnterReadLock();
            AssignerControl result;
            try
            {
                // When the control is missing, TryGetValue leaves result null, and that null is
                // what callers receive.
                this.controlDictionary.TryGetValue(controlId.HashU64, out result);
            }
            finally
            {
                this.controlDictionaryLock.ExitReadLock();
            }

            return result;
        }

        /// <summary>
        /// Implemenation of <see cref="IAssignerInternals.FindFunctionLocally(string,AssignerRegularity,int,int)"/>.
        /// </summary>
        /// <param name="functionName">The name.</param>
        /// <param name="functionRegularity">The regularity.</param>
        /// <param name="functionRegular">The multi-dimension regular name.</param>
        /// <param name="functionIndex">The function index.</param>
        /// <returns>The found function, or null if the function could not be found.</returns>
        AssignerFunction IAssignerInternals.FindFunctionLocally(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex)
        {
            // Hashes the parts directly without building a FunctionId. This matches the stored key
            // only if it equals FunctionId.HashU64 for the same parts.
            return this.FindFunction(FunctionId.GetHashCodeU64(functionName, functionRegularity, functionRegular, functionIndex));
        }

        /// <summary>
        /// Implemenation of <see cref="IAssignerInternals.FindFunctionLocally(FunctionId)"/>.
        /// </summary>
        /// <param name="functionId">The function ID.</param>
        /// <returns>The found function, or null if the function could not be found.</returns>
        AssignerFunction IAssignerInternals.FindFunctionLocally(FunctionId functionId)
        {
            return this.FindFunction(functionId.HashU64);
        }

        /// <summary>
        /// Looks up and returns an AssignerFunction by key. Returns null if it is not found.
        /// </summary>
        /// <param name="key">The key for the function look up.</param>
        /// <returns>The assigner function associated with the given key, or null if not found.</returns>
        private AssignerFunction FindFunction(ulong key)
        {
            this.functionDictionaryLock.EnterReadLock();
            AssignerFunction result;
            try
            {
                this.functionDictionary.TryGetValue(key, out result);
            }
            finally
            {
                this.functionDictionaryLock.ExitReadLock();
            }

            return result;
        }

        /// <summary>
        /// Implementation of <see cref="IAssignerInternals.GetControlDictionarySize"/>
        /// </summary>
        /// <returns>The number of control objects in the assigner.</returns>
        int IAssignerInternals.GetControlDictionarySize()
        {
            // Read without taking the dictionary lock.
            return this.controlDictionary.Count;
        }

        /// <summary>
        /// Implementaton of <see cref="IAssignerInternals.GetFunctionDictionarySize"/>
        /// </summary>
        /// <returns>The number of function objects in the assigner.</returns>
        int IAssignerInternals.GetFunctionDictionarySize()
        {
            return this.functionDictionary.Count;
        }

        /// <summary>
        /// Queues up an assignment request whose function could not be found, until initialization has ended.
        /// </summary>
        /// <param name="controlId">Control ID of the deferred assignment request.</param>
        /// <param name="controlLocation">Control location.</param>
        /// <param name="functionId">Function ID.</param>
        /// <param name="functionLocation">Function location.</param>
        /// <param name="control">Reference to control.</param>
        private void DeferAssignmentPendingFunction(
            ControlId controlId,
            AssignerControlLocation controlLocation,
            FunctionId functionId,
            AssignerFunctionLocation functionLocation,
            AssignableControl control)
        {
            lock (this.deferredRequestQueueLock)
            {
                // A null queue means the deferred assignments have already been processed. From
                // then on a missing function is reported and the request is dropped rather than
                // held.
                if (this.deferredRequestQueue == null)
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0, "AssignById could not find function [{0} {1}]", functionId, functionLocation);
                    return;
                }

                this.deferredRequestQueue.Add(new DeferredRequest(controlId, controlLocation, functionId, functionLocation, control, null));
            }
        }

        /// <summary>
        /// Queues up an assignment request whose control could not be found, until initialization has ended.
        /// </summary>
        /// <param name="controlId">Control ID of the deferred assignment request.</param>
        /// <param name="controlLocation">Control location.</param>
        /// <param name="functionId">Function ID.</param>
        /// <param name="functionLocation">Function location.</param>
        /// <param name="assignableFunction">The function.</param>
        private void DeferAssignmentPendingControl(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation, AssignableFunction assignableFunction = null)
        {
            lock (this.deferredRequestQueueLock)
            {
                // Same rule as for a missing function: once the queue is null, requests whose
                // control is unknown are traced and dropped.
                if (this.deferredRequestQueue == null)
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0, "AssignById could not find control [{0} {1}]", controlId, controlLocation);
                    return;
                }

                this.deferredRequestQueue.Add(new DeferredRequest(controlId, controlLocation, functionId, functionLocation, null, assignableFunction));
            }
        }

        /// <summary>
        /// Assigns all the deferred requests to the Assigner.
        /// </summary>
        private void ProcessDeferredAssignments()
        {
            List<DeferredRequest> processQueue;
            lock (this.deferredRequestQueueLock)
            {
                // Takes the whole list and nulls the field under one lock, so any deferral racing
                // with this call either lands in the taken list or sees null and is dropped with
                // an error trace. Nothing is queued twice or lost in between.
                processQueue = this.deferredRequestQueue;

                // Mark to prevent future additions.
                this.deferredRequestQueue = null;
            }

            Tracer.TraceEvent(TraceEventType.Information, 0, "Making deferred assignments...");
            foreach (DeferredRequest request in processQueue)
            {
                if (Tracer.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    Tracer.TraceEvent(TraceEventType.Verbose, 0, "Making deferred assignment: Function:[{0} {1}] -> Control:[{2} {3}]", request.FunctionId, request.FunctionLocation, request.ControlId, request.ControlLocation);
                }

                // Replays through the virtual entry point with the same object references that
                // were captured. If the control or function is still missing, the queue is now
                // null, so the request is traced as an error instead of being queued again. A
                // single pass is therefore enough and cannot loop.
                this.AssignByIdOrByReference(request.ControlId, request.ControlLocation, request.FunctionId, request.FunctionLocation, request.Control, request.AssignableFunction);
            }

            Tracer.TraceEvent(TraceEventType.Information, 0, "Made {0} deferred assignments.", processQueue.Count);
        }

        /// <summary>
        /// Gets the command level dispatcher for the Assigner and all its statistics and diagnostics commands.
        /// </summary>
        public CmdLevel CmdLevel { get; private set; }

        /// <summary>
        /// Setup the command responses for the Assigner.
        /// </summary>
        private void AddInterpreterCommands()
        {
            // Create the Assigner commands, and add commands to the CmdLevel
            this.CmdLevel = new CmdLevel("ASSigner", "Assigner diagnostics");
            this.CmdLevel.AddCmd(new Cmd("STats", "Show some interesting stats.", this.StatsCmd));
            this.CmdLevel.AddCmd(new FilterableFunctionsCmd("LFuncs", "[options] List LOCAL functions (case sensitive). Help for options.", this.LFuncs).Cmd);
            this.CmdLevel.AddCmd(new FilterableControlsCmd("LCons", "[options] List LOCAL controls (case sensitive). Help for options", this.LCons).Cmd);
            this.CmdLevel.AddCmd(new Cmd("FCHist", "Show function control histogram.", this.FCHist));
            this.CmdLevel.AddCmd(new Cmd("LAtency", "Set the latency mode", this.SetUserExperience, new MandatoryArgument("latency mode", "Latency Mode")));
            this.CmdLevel.AddCmd(new SetFunctionForTouchPanelCommand().Cmd);
            this.CmdLevel.AddCmd(new Cmd("MESSage", "<message> Send a message using the Assigner's status event", this.Message));
            this.CmdLevel.AddCmd(new Cmd("Touch", "[-e exclude last] Cause the next function actioned to output its details", this.Touch, new SwitchArgument('e', "excludeLast", "Exclude the last function shown from being shown again")));
            this.CmdLevel.AddCmd(new Cmd("NFIDStats", "Show NetworkFunctionId cache stats.", NetworkFunctionId.ShowCacheStats));
            this.CmdLevel.AddCmd(new Cmd("ShowTOuched", "Show the (local) assigner functions which are touched", this.ShowAssetsWithSubscribers));

            Singleton<Interp>.Instance.AddCmd(this.CmdLevel);
        }

        /// <summary>
        /// Shows the functions which are touched and the surfaces touching them.
        /// </summary>
        private void ShowAssetsWithSubscribers()
        {
            Console.WriteLine($"Listing all touched functions and the surfaces touching them:");

            // Enumerated without the function dictionary lock.
            foreach (var func in this.functionDictionary)
            {
                var touchedBy = func.Value.TouchedBy();

                if (touchedBy != null)
                {
                    var surfaceIds = new HashSet<SurfaceId>();
                    foreach (var i in touchedBy)
                    {
                        // Each subscriber is cast to SurfaceId. The set collapses repeats, so each
                        // surface is listed once per function.
                        surfaceIds.Add((SurfaceId)i);
                    }

                    Console.WriteLine($"Function {func} touched by {surfaceIds.AsString()}");
                }
            }
        }

        /// <summary>
        /// Terminal command on 'touch'.
        /// </summary>
        /// <param name="args">Command line arguments.</param>
        private void Touch(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("excludeLast"))
            {
                AssignableFunction.ExcludeLastShownFromTouchTerminalCommand();
            }

            AssignableFunction.DeepReport = true;
        }

        /// <summary>
        /// Sends the rest of the command line as a message using the Assigner's status event.
        /// </summary>
        private void Message()
        {
            string message = Singleton<Interp>.Instance.RestOfLine();
            Console.WriteLine("Sending message \"{0}\"", message);
            this.ReportStatus(new MsgEventArgs(message, MsgAssignerArgs.StatusMessageDuration.NormalDuration));
        }

        /// <summary>
        /// Shows some statistics of the Assigner.
        /// </summary>
        protected virtual void StatsCmd()
        {
            Console.WriteLine("Assigner stats:");
            if (this.latencyManager != null)
            {
                this.latencyManager.Show("  ");
            }
            else
            {
                Console.WriteLine("  No latency manager installed...");
            }

            Console.WriteLine("  Number of controls [{0}]", this.controlDictionary.Count);
            Console.WriteLine("  Number of functions [{0}]", this.functionDictionary.Count);
            Console.WriteLine("  Number of calls to assign by name [{0}]", this.totalRequests);
            // The division is by the request count. With zero requests this divides by zero,
            // unless the tick-to-millisecond conversion returns a floating-point value. Example:
            // 500 ms over 100 requests gives 5 ms.
            Console.WriteLine("  Average time taken for assign by name [{0}ms]", this.totalPerformanceTime.TimestampTicksToMilliseconds() / this.totalRequests);
            Console.WriteLine("  Total time according to stopwatch [{0}ms]", this.totalPerformanceTime.TimestampTicksToMilliseconds());
        }

        /// <summary>
        /// Lists the local functions, optionally filtered.
        /// </summary>
        /// <param name="criteria">Search criteria for the commands.</param>
        /// <returns>The functions to display.</returns>
        private AssignableFunction[] LFuncs(Filter<AssignableFunction> criteria)
        {
            // This locks the dictionary object, not functionDictionaryLock, so it does not exclude
            // writers that take only the reader-writer lock.
            lock (this.functionDictionary)
            {
                var query = this.functionDictionary.Values.AsEnumerable<AssignableFunction>();
                return criteria == null
                    ? query.ToArray()
                    : criteria(query).ToArray();
            }
        }

        /// <summary>
        /// Lists the local controls, optionally filtered.
        /// </summary>
        /// <param name="criteria">Search criteria for the commands.</param>
        /// <returns>The controls to display.</returns>
        private AssignableControl[] LCons(Filter<AssignableControl> criteria)
        {
            lock (this.controlDictionary)
            {
                var query = this.controlDictionary.Values.AsEnumerable<AssignableControl>();
                return criteria == null
                    ? query.ToArray()
                    : criteria(query).ToArray();
            }
        }

        /// <summary>
        /// Function control histogram.
        /// </summary>
        private void FCHist()
        {
            // Calculate 32 element histogram
            const int binCount = 32;
            int[] histogram = new int[binCount];

            lock (this.functionDictionary)
            {
                foreach (AssignerFunction function in this.functionDictionary.Values)
                {
                    // Counts at or above 31 go into the last bin. For example, a function with 40
                    // controls is counted in bin 31, so that bin means "31 or more".
                    int bin = Math.Min(function.NumControls, binCount - 1);
                    histogram[bin]++;
                }
            }

            // Display it
            Console.WriteLine("Num controls per function histogram:");
            for (int bin = 0; bin < histogram.Length; bin++)
            {
                Console.WriteLine(bin + " " + histogram[bin]);
            }
        }

        /// <summary>
        /// Sets the latency mode.
        /// </summary>
        /// <param name="args">Desired latency mode.</param>
        private void SetUserExperience(UserArgumentValues args)
        {
            // If no latency manager is installed, the parsed mode is only reported as ignored.
            args.GetEnumValueForArgument("latency mode", out AssignerLatencyMode latencyMode);

            if (this.latencyManager != null)
            {
                this.latencyManager.SetAssignerLatencyMode(latencyMode);
                Console.WriteLine("Assigner Latency Mode Set:");
                this.latencyManager.Show("  ");
            }
            else
            {
                Console.WriteLine("No latency manager installed for this Assigner.");
            }
        }

        /// <summary>
        /// Call this when the assigner has been idle; delegates to the latency manager.
        /// </summary>
        internal void LowLatency()
        {
            // With no latency manager installed this does nothing.
            this.latencyManager?.LowLatency();
        }

        /// <summary>
        /// Delegates to latency manager.
        /// </summary>
        void IAssignerInternals.SetAssignerLatencyMode(AssignerLatencyMode desiredMode)
        {
            this.latencyManager?.SetAssignerLatencyMode(desiredMode);
        }

        /// <summary>
        /// Delegates to latency manager.
        /// </summary>
        AssignerLatencyMode IAssignerInternals.GetAssignerLatencyMode() 
            => this.latencyManager?.GetAssignerLatencyMode() ?? AssignerLatencyMode.Normal;

        /// <summary>
        /// Each instance indicates a deferred assignment request.
        /// </summary>
        private class DeferredRequest
        {
            /// <summary>
            /// Backing field for <see cref="ControlId"/>.
            /// </summary>
            private readonly ControlId controlId;

            /// <summary>
            /// Backing field for <see cref="ControlLocation"/>.
            /// </summary>
            private readonly AssignerControlLocation controlLocation;

            /// <summary>
            /// Backing field for <see cref="FunctionId"/>.
            /// </summary>
            private readonly FunctionId functionId;

            /// <summary>
            /// Backing field for <see cref="FunctionLocation"/>.
            /// </summary>
            private readonly AssignerFunctionLocation functionLocation;

            /// <summary>
            /// Backing field for <see cref="Control"/>.
            /// </summary>
            private readonly AssignableControl control;

            /// <summary>
            /// Backing field for <see cref="AssignableFunction"/>.
            /// </summary>
            private readonly AssignableFunction assignableFunction;

            /// <summary>
            /// Initializes a new instance of the <see cref="DeferredRequest"/> class.
            /// Constructor to create a DeferredRequest object.
            /// </summary>
            /// <param name="controlId">The ID of the Control.</param>
            /// <param name="controlLocation">Where the Control comes from.</param>
            /// <param name="functionId">The ID of the Function.</param>
            /// <param name="functionLocation">Where the Function comes from.</param>
            /// <param name="control">A reference to the Control object.</param>
            /// <param name="assignableFunction">The function object.</param>
            public DeferredRequest(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation, AssignableControl control, AssignableFunction assignableFunction)
            {
                // Exactly one of control or assignableFunction is set by the defer paths, and the
                // other is null. The ids are always kept so that the request can be replayed by
                // lookup.
                this.controlId = controlId;
                this.controlLocation = controlLocation;
                this.functionId = functionId;
                this.functionLocation = functionLocation;
                this.control = control;
                this.assignableFunction = assignableFunction;
            }

            /// <summary>
            /// Gets the control identifier.
            /// </summary>
            public ControlId ControlId => this.controlId;

            /// <summary>
            /// Gets the control location.
            /// </summary>
            public AssignerControlLocation ControlLocation => this.controlLocation;

            /// <summary>
            /// Gets the function identifier.
            /// </summary>
            public FunctionId FunctionId => this.functionId;

            /// <summary>
            /// Gets the function location.
            /// </summary>
            public AssignerFunctionLocation FunctionLocation => this.functionLocation;

            /// <summary>
            /// Gets the control object, if available.
            /// </summary>
            public AssignableControl Control => this.control;

            /// <summary>
            /// Gets the function object, if available.
            /// </summary>
            public AssignableFunction AssignableFunction => this.assignableFunction;
        }
    }
}
