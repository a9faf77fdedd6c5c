/*
 * Puts a new function in front of an existing assigner function and changes how switch events from
 * surfaces reach it. A private control is assigned to the original function, and a new function,
 * exposed through MomentaryAssignerFunction, takes surface input. Switch events arriving at the
 * new function go through the control to the original, sometimes followed by a synthesized
 * Unlatch. LED values and prepare data coming back to the control are passed on to the new
 * function. The nested control and function hold a reference back to the adaptor and read its
 * private fields, so both are created before the assignment is made.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class LatchToMomentarySwitch
    {
        /// <summary>
        /// Assigned to the original function. Send on it delivers switch events there, and its
        /// Display and Prepare overrides receive what the original outputs.
        /// </summary>
        private readonly LatchToMomentarySwitchControl control;
        /// <summary>
        /// The function that surfaces use. It is created with the same regularity, regular and
        /// index as the original function.
        /// </summary>
        private readonly LatchToMomentarySwitchFunction function;
        /// <summary>
        /// When true, the extra Unlatch is sent only after a latch held longer than
        /// HoldThresholdMilliseconds. When false, it follows every Unlatched.
        /// </summary>
        private readonly bool pressLatchHoldMomentary;
        /// <summary>
        /// True only when the caller supplied no legends. It is handed to
        /// HelperFunctions.PassOnPrepareData with each prepare.
        /// </summary>
        private readonly bool passLegendsThrough;
        /// <summary>
        /// Compared with the ticks that elapse between a Released and the following Unlatched
        /// input.
        /// </summary>
        internal const double HoldThresholdMilliseconds = 300.0;
        /// <summary>
        /// Wraps the name, regularity, regular and index into a FunctionId and defers to the other
        /// constructor with the remaining arguments unchanged.
        /// </summary>
        public LatchToMomentarySwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            string momentarySwitchFunctionName,
            bool pressLatchHoldMomentary = false,
            string[] momentarySwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.LocalServer)
            : this(new FunctionId(originalFunctionName,originalFunctionRegularity,originalFunctionRegular,originalFunctionIndex), momentarySwitchFunctionName, pressLatchHoldMomentary, momentarySwitchFunctionLegends, originalFunctionLocation)
        {
        }
        public LatchToMomentarySwitch(FunctionId originalFunctionId, string momentarySwitchFunctionName,
            bool pressLatchHoldMomentary = false,
            string[] momentarySwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.LocalServer)
        {
            Assigner assigner = Assigner.TheAssigner;

            this.pressLatchHoldMomentary = pressLatchHoldMomentary;
            // Computed before the default legend is substituted, so the flag records whether the
            // caller gave legends, not whether the function ends up with any.
            this.passLegendsThrough = momentarySwitchFunctionLegends == null;

            string[] myMomentarySwitchFunctionLegends = momentarySwitchFunctionLegends ?? defaultLegends;

            // The control name is the new function's name plus a fixed suffix, e.g. "Mute" gives
            // "MuteLatchToMomentarySwitchControl".
            string momentarySwitchControlName = momentarySwitchFunctionName + "LatchToMomentarySwitchControl";
            //create the control
            this.control = new LatchToMomentarySwitchControl(momentarySwitchControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                                                                   this);
            //make the function
            this.function = new LatchToMomentarySwitchFunction(momentarySwitchFunctionName,originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                                                                   this,myMomentarySwitchFunctionLegends);
            //and assign everything
            assigner.AssignById(this.control, originalFunctionId,originalFunctionLocation);
        }
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("LatchToMomentarySwitch");
        /// <summary>
        /// A single four-dash legend, used when the caller passes no legends.
        /// </summary>
        private static readonly string[] defaultLegends = new[] { "----" };

        public bool PassLegendsThrough
        {
            get { return this.passLegendsThrough; }
        }
        public AssignerFunction MomentaryAssignerFunction
        {
            get { return this.function; }
        }

        #region Hardware Interaction

        /// <summary>
        /// Called by the control's Display with LED values from the original function, which reach
        /// the new function's displays unchanged.
        /// </summary>
        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            this.function.SendToDisplays(ledValueEventArgs);
        }
        #endregion
        #region Nested Types

        #region Nested type: LatchToMomentarySwitchControl

        protected class LatchToMomentarySwitchControl : AssignerControl
        {
            private readonly LatchToMomentarySwitch adaptor;
            public LatchToMomentarySwitchControl(string name, AssignerRegularity regularity, int regular, int index,
                                                 LatchToMomentarySwitch adaptor)
                : base(name, regularity, regular, index)
            {
                this.adaptor = adaptor;
            }
            #region Hardware Interaction

            /// <summary>
            /// Values that are not LedValueEventArgs are logged as errors and dropped, so only LED
            /// values reach the new function's displays.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                LedValueEventArgs ledValueEventArgs = e as LedValueEventArgs;

                if (ledValueEventArgs == null)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "LatchToMomentarySwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",e.GetType(),typeof(LedValueEventArgs));
                }
                else this.adaptor.ControlDispayValueChanged(ledValueEventArgs);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Prepare data from the original function is handed on together with the new
                // function and the legend flag.
                HelperFunctions.PassOnPrepareData(e, adaptor.function, adaptor.PassLegendsThrough, true, true);
            }

            #endregion

        }

        #endregion Nested type: LatchToMomentarySwitchControl
        #region Nested type: LatchToMomentarySwitchFunction

        protected class LatchToMomentarySwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;
            /// <summary>
            /// Tick count taken at the last Released. It becomes null again once an Unlatched or
            /// any other event has been handled.
            /// </summary>
            private int? latchTime;
            private readonly LatchToMomentarySwitch adaptor;
            public LatchToMomentarySwitchFunction(string functionToCreateName,
                                                  AssignerRegularity functionToCreateRegularity,
                                                  int functionToCreateRegular,
                                                  int functionToCreateIndex,
                                                  LatchToMomentarySwitch adaptor, string[] legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.TextFull, null)
            {
                this.adaptor = adaptor;
                AddLegends(legends);
            }
            /// <summary>
            /// Every switch event is forwarded through the control first. Only the Unlatched case
            /// may add a second, synthesized event after it.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;

                if (switchValueEventArgs == null)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "LatchToMomentarySwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }
                trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adaptor function received input {0}",switchValueEventArgs.SwitchValue);
                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.Released:
                        // Remembered so a later Unlatched can tell how long the switch stayed
                        // latched.
                        this.latchTime = Environment.TickCount;
                        this.SendViaControl(switchValueEventArgs);
                        break;
                    case SwitchEventType.Unlatched:
                        // The incoming Unlatched is sent before the synthesized Unlatch, so the
                        // original function receives them in that order.
                        this.SendViaControl(switchValueEventArgs);

                        bool isMomentaryUnlatch = true;
                        if (adaptor.pressLatchHoldMomentary)
                        {
                            // Example: Released at tick 10000 and Unlatched at tick 10450 gives
                            // 450 > 300, so Unlatch is sent. Unlatched at tick 10200 gives 200, so
                            // none is sent. With no preceding Released, latchTime is null and
                            // nothing is sent.
                            isMomentaryUnlatch = this.latchTime != null && ((Environment.TickCount - this.latchTime) > HoldThresholdMilliseconds);
                        }
                        if (isMomentaryUnlatch)
                        {
                            SwitchValueEventArgs momentaryUnlatchEventArg =
                                new SwitchValueEventArgs(SwitchEventType.Unlatch, switchValueEventArgs.SurfaceId);
                            this.SendViaControl(momentaryUnlatchEventArg);                            
                        }

                        // Cleared after each Unlatched so one latch's timing cannot carry over to
                        // the next.
                        this.latchTime = null;
                        break;
                    default:
                        // Any other event discards a stored Released time, so an Unlatched that
                        // follows it is treated as having no Released before it.
                        this.latchTime = null;
                        this.SendViaControl(switchValueEventArgs);
                        break;
                }
            }
            private void SendViaControl(SwitchValueEventArgs args)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,"Adaptor sending {0} to underlying function via control",args.SwitchValue);
                this.adaptor.control.Send(args);
            }

        }

        #endregion Nested type: LatchToMomentarySwitchFunction

        #endregion

    }
}
