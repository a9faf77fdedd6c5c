using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /**********************************************************************************
     Defines a class to represent an instance of an assignable function.
    */
    public abstract class AssignableFunction
    {
        /**********************************************************************************
         Construct the function with a name and initial value.
        */
        protected AssignableFunction(string name, AssignerRegularity regularity, 
                                     int regular, int index, ValueEventArgs initVal) :
            this(new FunctionId(name, regularity, regular, index), initVal)
        {
        }

        /**********************************************************************************
         Construct the function with a name and initial value.
        */
        protected AssignableFunction(FunctionId functionId, ValueEventArgs initVal)
        {
            // The ID is fixed for the life of the function and is what ToString and the
            // diagnostics report.
            id = functionId;
            // No list until the first control is added; a null list and an empty list both mean no
            // controls, and removal sets it back to null.
            controls = null;
            // The initial value may be null, in which case newly added controls are prepared but
            // not given a value until SendToDisplays is called.
            lastDisplayedValue = initVal;
        }

        /**********************************************************************************
         A value used to represent "no value" on a function.
        */
        private static readonly ValueEventArgs noValue = new ValueEventArgs();

        /**********************************************************************************
         This object is used to synchronise access to member variables and collections.
        */
        private static readonly object syncLock = new object();

        /**********************************************************************************
         The list of controls attached to this function.
        */
        private List<AssignableControl> controls;

        /**********************************************************************************
         The last shown value.
        */
        private ValueEventArgs lastDisplayedValue;

        /**********************************************************************************
         When this counter is zero no updates are being done. Registrations are done by
         claiming the lock and increasing this counter.
        */
        private byte pendingUpdates;

        /**********************************************************************************
         Set to true to cause a deep report.
        */
        private static bool deepReport = false;

        /**********************************************************************************
         The last function to request middle or deep report.
        */
         private static AssignableFunction lastReportedFunction = null;

        /**********************************************************************************
         A set of functions we don't care about displaying to the touch terminal monitors.
        */
        private static readonly HashSet<AssignableFunction> untouchables = new HashSet<AssignableFunction>();

        /**********************************************************************************
         Record of inputs we need to process (synchroniser).
        */
        private static PcDataQueue<QueuedInput> inputQueue;

        /**********************************************************************************
         Convenience access to the root trace object.
        */
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignableFunction");

        /**********************************************************************************
         The ID of this function.
        */
        private readonly FunctionId id;

        /**********************************************************************************
         Set of data that describes the function for use with display controls.
        */
        private PrepareEventArgs prepareData = null;

        /**********************************************************************************
         Remember the last control we were shown on.
        */
        private AssignableControl lastControl = null;

        /**********************************************************************************
         Returns the special value "no value".
        */
        public static ValueEventArgs NoValueEventArgs => noValue;

        /**********************************************************************************
         The ID of the function.
        */
        public FunctionId Id => id;

        /**********************************************************************************
         The name of this function.
        */
        public string Name => Id.Name;

        /**********************************************************************************
         The regularity of the function.
        */
        public AssignerRegularity Regularity => Id.Regularity;

        /**********************************************************************************
         The number of this function within its regularity count.
        */
        public int Regular => Id.Regular;

        /**********************************************************************************
         The index of this function.
        */
        public int Index => Id.Index;

        /**********************************************************************************
         Set of data that describes the function for use with display controls.
        */
        protected PrepareEventArgs PrepareData 
        { 
            // No locking here; callers read and replace the prepare data from whichever thread
            // runs the prepare cycle.
            get => prepareData; 
            set => prepareData = value; 
        }

        /**********************************************************************************
         Last control we showed up on - may be null.
        */
        private AssignableControl LastControl
        {
            // Written on every input without a lock, so SendMessage targets whichever control
            // delivered input most recently.
            get => lastControl;
            set => lastControl = value;
        }

        /**********************************************************************************
         Returns the last displayed value - so we can pass to controls added after we were added.
        */
        public ValueEventArgs LastDisplayedValue => lastDisplayedValue;

        /**********************************************************************************
         Allow the state of our deep force to be updated.
        */
        internal static bool DeepReport { set => deepReport = value; }

        /**********************************************************************************
         Add this function to the list of exceptions so we are not shown on the touch terminal monitor.
        */
        public void ExcludeFromTouchTerminalCommand()
        {
            // Backed by a static set, so the exclusion applies for the life of the process and is
            // never removed by any code here.
            untouchables.Add(this);
        }

        /**********************************************************************************
         Add the last function that was shown to the list of exceptions so we are
         not shown on the touch terminal monitor.
        */
        public static void ExcludeLastShownFromTouchTerminalCommand()
        {
            Console.WriteLine("Adding last function shown to untouchables....");
            // If no function has been reported yet this adds null to the set, which HashSet
            // accepts.
            untouchables.Add(lastReportedFunction);
        }

        /**********************************************************************************
         Show our ID and type.
        */
        public void ShowIdAndType(string preamble)
        {
            Console.WriteLine("{0}Name: \"{1}\"  Regularity: {2}  Regular: {3}  Index: {4}",
                              preamble, Id.Name, Id.Regularity, Id.Regular, Id.Index);
            Console.WriteLine("{0}Type: {1}", preamble, GetType());
        }

        /**********************************************************************************
         Show ourselves.
        */
        public virtual void Show(string preamble)
        {
            ShowAssignableFunction(preamble);
        }

        /**********************************************************************************
         Return a string describing the controls we are assigned to.
        */
        public string GetAssignedControlsString()
        {
            // Empty string when no controls are attached, so callers never receive null.
            string result = String.Empty;
            // A successful acquire raises pendingUpdates, so every non-null result must reach
            // ReleaseControls or WaitForPendingUpdates will wait its full timeout.
            IEnumerable<AssignableControl> workingControls = AcquireControls();

            if (workingControls != null)
            {
                try
                {
                    // Works on the snapshot taken under the lock, so controls added or removed
                    // meanwhile are not reflected.
                    List<AssignableControl> lst = workingControls.ToList();

                    if (lst.Count > 0)
                    {
                        // Builds a comma-separated list of bracketed IDs; for controls A and B the
                        // result is "(A), (B)".
                        result = lst.Select(control => control.Id)
                                    .Aggregate(String.Empty, (current, controlId) => !String.IsNullOrEmpty(current)
                                                                                         ? current + ", (" + controlId + ")"
                                                                                         : "(" + controlId + ")");
                    }
                }
                finally
                {
                    // Released in finally so an exception while formatting still drops the pending
                    // count.
                    ReleaseControls();
                }
            }

            return result;
        }

        /**********************************************************************************
         Shared Show routine.
        */
        protected void ShowAssignableFunction(string preamble)
        {
            // display our identifier stuff
            ShowIdAndType(preamble);

            // display connected controls
            if (controls?.Count > 0)
            {
                // Reads the control count without the lock; DescribeControlConnections then takes the lock
                // itself and returns empty if the list was cleared in between.
                Console.WriteLine("{0}Connected controls:", preamble);
                Console.Write("{0}", DescribeControlConnections(preamble + "  "));
            }
            else
            {
                Console.WriteLine("{0}No controls connected.", preamble);
            }

            // display our prepare data
            if (PrepareData != null)
            {
                Console.WriteLine("{0}Prepare data:", preamble);
                Console.WriteLine("{0}  {1}", preamble, PrepareData);
            }
            else
            {
                // Prepare data is only built on the first AttachControl once the function reports
                // ready, so null here means no control has been prepared yet.
                Console.WriteLine("{0}No prepare data - never prepared?", preamble);
            }

            // display our last displayed value
            if (LastDisplayedValue != null)
            {
                Console.WriteLine("{0}Last displayed value:", preamble);
                Console.WriteLine("{0}  {1}", preamble, LastDisplayedValue);
            }
            else
            {
                Console.WriteLine("{0}No last displayed value.", preamble);
            }
        }

        /**********************************************************************************
         Returns the set of controls we are connected to as an enumerable. Returns null if 
         there are no controls assigned.
        */
        private IEnumerable<AssignableControl> AcquireControls()
        {
            // Stays null when there are no controls, letting callers skip both iteration and the
            // matching ReleaseControls.
            List<AssignableControl> working = null;

            // syncLock is static, so this lock is shared by every function instance, not just this
            // one.
            lock (syncLock)
            {
                if (controls != null)
                {
                    // create a list we can use
                    working = new List<AssignableControl>(controls);

                    // we are using it...
                    pendingUpdates++;
                }
            }

            // Returns a copy so callers can iterate outside the lock while controls are added or
            // removed.
            return working;
        }

        /**********************************************************************************
         Called when we have extracted an enumerable from the function and we've finished
         with it.
        */
        private void ReleaseControls()
        {
            // Floored at zero so an unmatched release cannot wrap the byte counter round to 255.
            lock (syncLock)
            {
                if (pendingUpdates > 0)
                {
                    pendingUpdates--;
                }
            }
        }

        /**********************************************************************************
         Adds the given control to the list of controls we are assigned to.
        */
        private void AddControl(AssignableControl control)
        {
            // the no function doesn't need to get updates
            if (this != Assigner.TheAssigner.NoFunction)
            {
                // manage safely
                lock (syncLock)
                {
                    // do we need to create an updater list?
                    if (controls == null)
                    {
                        // Capacity of one because most functions sit on a single control.
                        controls = new List<AssignableControl>(1);
                    }
                    // add the given control
                    controls.Add(control);
                }
            }

            // allow derived classes to process this
            ControlAdded();
        }

        /**********************************************************************************
         Called when control is added.
        */
        protected virtual void ControlAdded() { }

        /**********************************************************************************
         Call if it's the first time through the prepare cycle this time around.
        */
        protected virtual void CollatePrepareData() { }

        /**********************************************************************************
         Called when we are about to send out. Allows derived classes to examine the
         prepare data and determine whether it is valid or not.
        */
        protected virtual void CheckPrepare() { }

        /**********************************************************************************
         Asks the function to prepare the given control for assignment.
        */
        internal void AttachControl(AssignableControl control)
        {
            // Only asserted; a null control would otherwise be added to the list before failing at
            // TimedPrepare.
            PriroraAssert.Assert(control != null);

            // check the control became assigned
            AddControl(control);

            // if all controls assigned and the function is ready to go
            if (FunctionReady())
            {
                // ask the derived class to collate data if we don't have any yet
                if (PrepareData == null)
                {
                    // ask the derived class to build the prepare data
                    CollatePrepareData();

                    // allow the function to check the results of its preparation
                    CheckPrepare();
                }

                // make sure the preparation succeeded
                if (PrepareData != null)
                {
                    // process each control
                    control.TimedPrepare((PrepareEventArgs)PrepareData.Clone());

                    // if we have a last shown value, force the control to show it immediately
                    if (LastDisplayedValue != null)
                    {
                        // A control added after values were sent picks up the current value
                        // straight away instead of waiting for the next change.
                        control.TimedDisplay(LastDisplayedValue);
                    }
                }
                else
                {
                    // the CollatePrepareData failed to build valid data
                    trace.TraceEvent(TraceEventType.Error, 0, "Failed to find prepare data for function {0}", this);
                }
            }
        }

        /**********************************************************************************
         Remove the given control from the list's we are assigned to.
        */
        internal void DetachControl(AssignableControl control)
        {
            // the no function doesn't need to get updates
            if (this != Assigner.TheAssigner.NoFunction)
            {
                // manage safely
                lock (syncLock)
                {
                    // are we having controls assigned to it?
                    if (controls != null)
                    {
                        // remove from the updater
                        controls.Remove(control);

                        // if there are no controls at all now, this function can go away completely...
                        if (controls.Count == 0)
                        {
                            // Returning to null keeps NumControls at zero and lets callers treat
                            // "no list" as "no controls".
                            controls = null;
                        }
                    }
                }
            }

            // allow derived classes to process this
            ControlRemoved();
        }

        /**********************************************************************************
         Called when control is removed.
        */
        protected virtual void ControlRemoved() { }

        /**********************************************************************************
         Wait for any pending updates to complete before returning.
        */
        internal void WaitForPendingUpdates()
        {
            // Upper bound on how long removal callers are held back by in-flight sends.
            const int waitMs = 1000;

            // pendingUpdates is read here without the lock; the loop only polls until it drops to
            // zero or time runs out.
            if (pendingUpdates > 0)
            {
                // wait some time for pending datasends to complete all clients
                int timewaitA = Environment.TickCount + waitMs;

                // hopefully the number of clients and their performance is such 
                // that this loop won't be executed at all
                int sleep = 0;

                // TickCount is compared directly, so a wrap of the millisecond counter during the
                // wait can end or extend it early.
                while ((pendingUpdates > 0) && (Environment.TickCount < timewaitA))
                {
                    // Sleeping one millisecond per pass gives other threads the chance to finish
                    // and call ReleaseControls.
                    Thread.Sleep(1);
                    sleep++;
                }
                // The loop count is roughly the number of milliseconds spent waiting, since each
                // pass sleeps once.
                trace.TraceEvent(TraceEventType.Information, 0,
                                 "WaitForPendingUpdates: Looped {0} times waiting for pending updates.", 
                                 sleep);
                // check for expired time
                if (Environment.TickCount > timewaitA)
                {
                    // not so good...
                    trace.TraceEvent(TraceEventType.Error, 0, "WaitForPendingUpdates: Timed out waiting for pending updates to complete.");
                }
            }
        }

        /**********************************************************************************
         Returns the number of controls we are assigned to.
        */
        public int NumControls
        {
            get
            {
                lock (syncLock)
                {
                    // Zero both when no list exists and when it is empty.
                    return controls?.Count ?? 0;
                }
            }
        }

        /**********************************************************************************
         Returns a string describing connections of controls. Highlights connection from
         preamble to LastControl.
        */
        internal string DescribeControlConnections(string preamble)
        {
            lock (syncLock)
            {
                if (controls == null)
                {
                    return string.Empty;
                }

                StringBuilder working = new StringBuilder();

                foreach (AssignableControl c in controls)
                {
                    // Marks the control that last delivered input with a leading "->".
                    if (c == LastControl)
                    {
                        // highlight last
                        working.Append(preamble).Append("->").Append(c).Append("\r\n");
                    }
                    else
                    {
                        // normal
                        working.Append(preamble).Append(c).Append("\r\n");
                    }
                }

                return working.ToString();
            }
        }

        /**********************************************************************************
         Prepares all controls again.
        */
        protected void PrepareAllControls(PrepareDisplayAction displayAction = PrepareDisplayAction.CallDisplay)
        {
            // The snapshot means a control attached during this loop is not re-prepared here; it
            // gets data through its own AttachControl.
            IEnumerable<AssignableControl> workingControls = AcquireControls();

            if (workingControls != null)
            {
                try
                {
                    // process each control in what can only be described as... the most inefficient way...
                    foreach (AssignableControl control in workingControls)
                    {
                        // we use the exception catching here (instead of calling TimedPrepare first) because the PrepareData can't be null for a control to
                        // be connected (even if it's just blank, and we still need the clone anyway)
                        try
                        {
                            // Each control receives its own clone so one control changing its copy
                            // does not affect the others or the cached data.
                            control.TimedPrepare((PrepareEventArgs)PrepareData.Clone());

                            // tell the control to display again in case the prepare changed stuff
                            if ((displayAction == PrepareDisplayAction.CallDisplay) && (LastDisplayedValue != null))
                            {
                                control.TimedDisplay(LastDisplayedValue);
                            }
                        }
                        catch (Exception e)
                        {
                            // One failing control is logged and skipped so the rest still receive
                            // the prepare data, unless the process is configured to terminate on
                            // unhandled exceptions.
                            trace.TraceEvent(TraceEventType.Error, "{0}: PrepareAllControls updating {1} got exception: {2}", 
                                             this, control, e);

                            // the conditional here avoids unreachable code warnings that can't be disabled (for portability)
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                // Rethrow still runs the outer finally, so the pending count is
                                // released before the exception leaves.
                                throw;
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseControls();
                }
            }
        }

        /**********************************************************************************
         Allows a connected client to manually disconnect from us when the application
         shuts down.
        */
        public void ProcessDisconnectAllControls()
        {
            IEnumerable<AssignableControl> workingControls = AcquireControls();

            if (workingControls != null)
            {
                try
                {
                    // process each control in what can only be described as... the most inefficient way...
                    foreach (AssignableControl control in workingControls)
                    {
                        // Called on a snapshot, so a control removing itself during the call does
                        // not disturb this loop.
                        control.NotifyDisconnection();
                    }
                }
                finally
                {
                    ReleaseControls();
                }
            }
        }

        /**********************************************************************************
         Called to determine whether the function is ready to assign resources to its controls.
        */
        protected virtual bool FunctionReady()
        {
            // base class is always ready
            return true;
        }

        /**********************************************************************************
         Called by control or derived class to pass current value to all connected controls.
        */
        public virtual void SendToDisplays(ValueEventArgs e)
        {
            // cache our value
            lastDisplayedValue = (ValueEventArgs)e.Clone();

            // pass the new value to all our clients
            UpdateControls();
        }

        /**********************************************************************************
         Called to force LastDisplayedValue to be null so that it cannot be passed to newly
         attached controls.
        */
        protected void ClearLastDisplayedValueWithoutSending()
        {
            // A newly attached control then receives prepare data only, with no value until the
            // next send.
            lastDisplayedValue = null;
        }

        /**********************************************************************************
         Updates the connected controls with the last value.
        */
        private void UpdateControls()
        {
            // Each control is given the same cached instance rather than its own copy.
            IEnumerable<AssignableControl> workingControls = AcquireControls();

            if (workingControls != null)
            {
                try
                {
                    // process each control in what can only be described as... the most inefficient way...
                    foreach (AssignableControl control in workingControls)
                    {
                        try
                        {
                            // A throwing control is logged and the loop continues to the remaining
                            // controls.
                            control.TimedDisplay(LastDisplayedValue);
                        }
                        catch (Exception e)
                        {
                            trace.TraceEvent(TraceEventType.Error, "{0}: TimedDisplay on {1} of value {2} got exception: {3}",
                                             this, control, LastDisplayedValue, e);

                            // the conditional here avoids unreachable code warnings that can't be disabled (for portability)
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                throw;
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseControls();
                }
            }
        }

        /**********************************************************************************
         Called to send a message to the last control shown.
        */
        public void SendMessage(MsgEventArgs m)
        {
            // only to last control
            LastControl?.DisplayMessage(m);
        }

        /**********************************************************************************
         Called to send a message to all attached displays.
        */
        public void AllSendMessage(MsgEventArgs m)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "AllSendMessage gets \"{0}\"", m);

            IEnumerable<AssignableControl> workingControls = AcquireControls();

            if (workingControls != null)
            {
                try
                {
                    // process each control in what can only be described as... the most inefficient way...
                    foreach (AssignableControl control in workingControls)
                    {
                        trace.TraceEvent(TraceEventType.Verbose, 0, "    AllSendMessage sending to control [{0}]", control);
                        control.AllDisplayMessage(m);
                    }
                }
                finally
                {
                    ReleaseControls();
                }
            }
        }

        /**********************************************************************************
         Records value and then passes it to the derived classes for action.
        */
        internal virtual void CopyFunction(AssignableControl control, ValueEventArgs value)
        {
            // see if we need to trace
            if (deepReport && !untouchables.Contains(this))
            {
                // Deep report is a one-shot: it is cleared after the first function that is not
                // excluded reports.
                Console.WriteLine("Function got input value [{0}]", value);
                Show("  ");
                deepReport = false;
                // Remembered so ExcludeLastShownFromTouchTerminalCommand can exclude the function
                // just printed.
                lastReportedFunction = this;
            }

            // refresh our docking pane
            Assigner.TheAssigner.LowLatency();

            // remember last control - for later message sending
            LastControl = control;

            // queue for the input thread or pass direct to input handler
            if (inputQueue != null)
            {
                // In single-thread mode Input runs later on the queue thread, so this call returns
                // before the value is handled.
                inputQueue.Enqueue(new QueuedInput(this, value));
            }
            else
            {
                // Without a queue Input runs on the caller's thread and may run concurrently for
                // different controls.
                Input(value);
            }
        }

        /**********************************************************************************
         Called to make sure that a single thread is used to perform all processing function
         for this class. The original behaviour was to allow reentrancy, which actually resulted
         in wasteful blocking as the functions had to be written thread safe anyway.
        */
        internal static void EnableSingleThreading()
        {
            // Creating a second queue is refused; in release builds a repeat call is silently
            // ignored.
            PriroraAssert.Assert(inputQueue == null, "You should only ask for single threading to be enabled once.");
            if (inputQueue == null)
            {
                // Every function shares this one queue, so inputs from all functions are handled
                // in arrival order on one thread.
                inputQueue = new PcDataQueue<QueuedInput>("Single Thread Assigner Input Queue", trace, ProcessQueuedInput, ThreadPriority.Normal);
            }
        }

        /**********************************************************************************
         Pass queued value to the input handler.
        */
        private static void ProcessQueuedInput(QueuedInput queued)
        {
            // we don't call CopyFunction because we don't want to re-queue processing
            // if we've got here we are in the context of the (only) processing thread
            queued.TheFunction.Input(queued.TheValue);
        }

        /**********************************************************************************
         Handles differences between previously assigned and newly assigned values.
        */
        protected internal abstract void Input(ValueEventArgs e);

        /**********************************************************************************
         Helper class for single thread mode.
        */
        private class QueuedInput
        {
            private readonly AssignableFunction function;
            private readonly ValueEventArgs value;

            public QueuedInput(AssignableFunction function, ValueEventArgs value)
            {
                // The value is stored as given, so the sender should not change it after queueing.
                this.function = function;
                this.value = value;
            }

            public AssignableFunction TheFunction => function;

            public ValueEventArgs TheValue => value;
        }

        /**********************************************************************************
         Dump our ID.
        */
        public override string ToString()
        {
            // Starts from the type name so the log shows the concrete function class before its
            // ID.
            StringBuilder result = new StringBuilder(base.ToString(), 128);

            result.Append(" ID: ").Append(Id);

            return result.ToString();
        }

        /**********************************************************************************
         Helps the prepare all controls.
        */
        protected enum PrepareDisplayAction
        {
            CallDisplay,
            DontCallDisplay
        }
    }
}
