/*
 * Registers each concrete control with the shared Assigner as it is built, and removes it again in
 * PrepareForDestroy after its function has been detached. Timed display and prepare updates arrive
 * through DoTimedDisplay and DoTimedPrepare, which call the abstract Display or Prepare and log a
 * warning when the call takes more than 20 ms. User messages are routed by their runtime type to a
 * per-control display, or else to the control's default display, which starts as the static global
 * display captured at construction.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public abstract class AssignerControl : AssignableControl
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("AssignerControl");

        private IUserMessageDisplay defaultMessageDisplayContainer;
        /// <summary>
        /// Created on the first AddSpecificMessageDisplay call and null until then, which is why
        /// DisplayMessage and Show both check it.
        /// </summary>
        private Dictionary<Type, IUserMessageDisplay> specificMessageDisplayContainer;
        /// <summary>
        /// Read only in the constructor, so a change made through SetDefaultDefaultMessageDisplay
        /// reaches controls built afterwards but not ones that already exist.
        /// </summary>
        private static IUserMessageDisplay globalMessageDisplayContainer;

        protected AssignerControl(string name, AssignerRegularity regularity, int regular, int index = 0) : this(new ControlId(name, regularity, regular, index)) { }
        protected AssignerControl(ControlId controlId) : base(controlId)
        {
            // The base constructor body runs before any derived constructor body, so the Assigner
            // receives the control before the subclass has finished setting up.
            Assigner.TheAssigner.AddControl(this);
            defaultMessageDisplayContainer = globalMessageDisplayContainer;
        }

        protected override void DoTimedDisplay(ValueEventArgs e)
        {
            var sw = Stopwatch.GetTimestamp();
            Display(e);
            // The timestamp is always taken, but the elapsed time is converted and compared only
            // when Warning tracing is on. A Display taking 25 ms is logged; one taking 15 ms is
            // not.
            if (TraceSource.Switch.ShouldTrace(TraceEventType.Warning))
            {
                var delta = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - sw);
                if (delta > 20f)
                    TraceSource.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Display. TOO LONG!", this, delta);
            }
        }
        protected override void DoTimedPrepare(PrepareEventArgs e)
        {
            var sw = Stopwatch.GetTimestamp();
            Prepare(e);
            if (TraceSource.Switch.ShouldTrace(TraceEventType.Warning))
            {
                var delta = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - sw);
                if (delta > 20f)
                    TraceSource.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Prepare. TOO LONG!", this, delta);
            }
        }

        public void PrepareForDestroy()
        {
            // Detaching first lets the function release this control and finish its pending
            // updates before the control leaves the Assigner.
            DeassignFunction();
            Assigner.TheAssigner.RemoveControl(this);
        }

        public override void DisplayMessage(MsgEventArgs m)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "I want to display message \"{0}\"", m.Message);
            // The lookup uses the exact runtime type, so a subclass of a registered message type
            // goes to the default display. If no display matches, the message is only traced.
            if (specificMessageDisplayContainer != null && specificMessageDisplayContainer.TryGetValue(m.GetType(), out var disp))
                disp.DisplayUserMessage(m);
            else if (defaultMessageDisplayContainer != null)
                defaultMessageDisplayContainer.DisplayUserMessage(m);
        }

        public override void AllDisplayMessage(MsgEventArgs m)
        {
            // There is no fan-out here; this behaves the same as DisplayMessage for this one
            // control.
            DisplayMessage(m);
        }

        public void SetDefaultMessageDisplay(IUserMessageDisplay display)
        {
            defaultMessageDisplayContainer = display;
        }

        /// <summary>
        /// Configure default message displayer for all AssignerControls.
        /// </summary>
        public static void SetDefaultDefaultMessageDisplay(IUserMessageDisplay display)
        {
            globalMessageDisplayContainer = display;
        }

        public void AddSpecificMessageDisplay(Type messageType, IUserMessageDisplay disp)
        {
            if (specificMessageDisplayContainer == null)
                specificMessageDisplayContainer = new Dictionary<Type, IUserMessageDisplay>();
            // Dictionary.Add throws ArgumentException when the same message type is registered
            // twice.
            specificMessageDisplayContainer.Add(messageType, disp);
        }

        public override void Show(string preamble)
        {
            base.Show(preamble);
            Console.WriteLine("{0}Default message display: {1}", preamble, defaultMessageDisplayContainer);
            if (specificMessageDisplayContainer == null)
                Console.WriteLine("{0}No specific message displays.", preamble);
            else
            {
                Console.WriteLine("{0}Specific message displays:", preamble);
                foreach (var kvp in specificMessageDisplayContainer)
                    Console.WriteLine("{0}  {1}: {2}", preamble, kvp.Key, kvp.Value);
            }
        }

    }
}
