using System;
using System.Diagnostics;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Base for anything that can be bound to at most one AssignableFunction; lockFunction guards
    /// function.
    /// </summary>
    public abstract class AssignableControl
    {
        private static readonly TraceSource TraceSource = new SeverityTraceSource("AssignableControl");

        public ControlId Id { get { return controlId; } }
        public string Name { get { return Id.Name; } }
        public AssignerRegularity Regularity { get { return Id.Regularity; } }
        public int Regular { get { return Id.Regular; } }
        public int Index { get { return Id.Index;} }
        internal string DisplayNameAndFunction()
        {
            lock (lockFunction)
                return function != null ? "    " + function + "\r\n" : "    No function assigned\n";
        }
        /// <summary>
        /// Binds this control to newFunction. Rebinding to the same function is a no-op, so menu reloads
        /// skip the detach and attach work.
        /// </summary>
        internal void SetFunction(AssignableFunction newFunction)
        {
            AssignableFunction w;
            lock (lockFunction)
                w = function;

            // To speed things up we only want to worry about changing the attachments if we are actually changing the function.
            // On loading and re-loading menus we don't want to take the time to do the function swap.
            if (w != newFunction)
            {
                // Detaching first also sets isCallbackDisabled, which is cleared again just below so the
                // new function's next update is shown.
                DeassignFunction();
                isCallbackDisabled = false;

                lock (lockFunction)
                {
                    function = newFunction;
                    // Done inside the lock so no reader sees the new function before it has been
                    // told about this control.
                    function.AttachControl(this);
                }
            }
        }
        internal void NotifyDisconnection() { ProcessDisconnection(); }

        //------------------------------------------------------------------------------------------------------------------------------------------
        // Member Variables and Accessors:
        private readonly Object lockFunction = new Object();
        private readonly ControlId controlId;
        private AssignableFunction function;
        private bool isCallbackDisabled = true;

        protected AssignableControl(string name, AssignerRegularity regularity, int regular, int index) : this(new ControlId(name, regularity, regular, index)) { }
        protected AssignableControl(ControlId controlId)
        {
            this.controlId = controlId;
        }


        /// <summary>
        /// Method to show new value display.
        /// </summary>
        public abstract void Display(ValueEventArgs e);
        protected abstract void DoTimedDisplay(ValueEventArgs e);

        /// <summary>
        /// Method to supply prepare method.
        /// </summary>
        public abstract void Prepare(PrepareEventArgs e);
        protected abstract void DoTimedPrepare(PrepareEventArgs e);

        /// <summary>
        /// Interface method to display message.
        /// </summary>
        public abstract void DisplayMessage(MsgEventArgs m);

        /// <summary>
        /// Interface method to display message on all controls.
        /// </summary>
        public abstract void AllDisplayMessage(MsgEventArgs m);

        /// <summary>
        /// Method to update display.
        /// </summary>
        public virtual void Send(ValueEventArgs e)
        {
            (Assigner.TheAssigner).LowLatency();
            // Copy under the lock, then call outside it, so CopyFunction never runs while lockFunction
            // is held.
            AssignableFunction ass;
            lock (lockFunction)
                ass = function;
            if (ass == null)
                TraceSource.TraceEvent(TraceEventType.Error, 0, "No function assigned to control {0}", this); 
            else
                ass.CopyFunction(this, e);
        }

        /// <summary>
        /// Entry point for a new update.
        /// </summary>
        internal void TimedDisplay(ValueEventArgs e)
        {
            // While isCallbackDisabled is set, every timed update is dropped, not just one; it stays set
            // until a new function is bound.
            if (isCallbackDisabled) //Ignore first value following token stipulation.
                 TraceSource.TraceEvent(TraceEventType.Verbose, 0, "TimedDisplay: {0} ignored a stale update.", this);
            else // If we have not already, do an actual update.
                DoTimedDisplay(e);
        }
        internal void TimedPrepare(PrepareEventArgs e)
        {
            if (isCallbackDisabled) //Ignore first value following token stipulation.
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "TimedPrepare: {0} ignored a stale update.", this);
            else // If we have not already, do an actual update.
                DoTimedPrepare(e);
        }

        /// <summary>
        /// Force reassignment of current value.
        /// </summary>
        public void RefreshDisplay()
        {
            // Replays the function's last value through the same stale-update filter as a live
            // update.
            ValueEventArgs e = null;
            lock (lockFunction)
            {
                if (function != null)
                    e = function.LastDisplayedValue;
            }
            if (e != null)
                TimedDisplay(e);
        }

        /// <summary>
        /// Order matters: subscribers are told of the disconnection, later updates are blocked, the
        /// function releases this control, and only then is WaitForPendingUpdates called, outside the lock.
        /// </summary>
        protected void DeassignFunction()
        {
            // Throw away any and all other intermediate updates to this control or to the function.
            if (function != null) 
                ProcessDisconnection();
            isCallbackDisabled = true; // Throw away next timed update.
            AssignableFunction w = null;
            lock (lockFunction)
            {
                if (function != null)
                {
                    w = function;
                    function.DetachControl(this);
                    function = null;
                }
            }
            w?.WaitForPendingUpdates(); // Make sure function knows it's orphaned
        }
        protected virtual void ProcessDisconnection() { }

        /// <summary>
        /// Unlocked read, so the answer may already be out of date when used.
        /// </summary>
        public bool FunctionAssigned { get { return function != null; } }

        public void ShowIdAndType(string preamble)
        {
            Console.WriteLine("{0}Name: \"{1}\"  Regularity: {2}  Regular: {3}  Index: {4}", preamble, Id.Name, Id.Regularity, Id.Regular, Id.Index);
            Console.WriteLine("{0}Type: {1}", preamble, GetType());
        }

        public virtual void Show(string preamble)
        {
            ShowIdAndType(preamble);
            if (function == null)
                Console.WriteLine("{0}No function assigned.", preamble);
            else
            {
                Console.WriteLine("{0}Function:", preamble);
                function.Show(preamble + "  ");
            }

        }

        public override string ToString()
        {
            var sb = new StringBuilder(base.ToString(), 128);
            sb.Append(" ID: ").Append(Id);
            return sb.ToString();
        }

    }
}
