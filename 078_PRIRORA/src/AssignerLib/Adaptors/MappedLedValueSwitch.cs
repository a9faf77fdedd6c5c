/*
 * Wraps an existing assigner function in a new one whose LED feedback is rewritten through a
 * caller-supplied table. A private control is assigned to the original function, and a new
 * function, exposed through MappedLedAssignerFunction, receives input from surfaces. Input
 * reaching the new function is sent on unchanged through the control. Each LED value the original
 * displays is looked up by its status and replaced by the table's entry when one exists. Prepare
 * data also flows from the control to the new function.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class MappedLedValueSwitch
    {
        private readonly MappedLedValueSwitchControl control;
        private readonly MappedLedValueSwitchFunction function;
        private readonly bool passLegendsThrough;
        /// <summary>
        /// Keyed by the LED status the original function shows, and the value is sent to displays
        /// in its place. The caller's dictionary is kept by reference, so later edits to it change
        /// the mapping.
        /// </summary>
        private readonly Dictionary<LedStatus, LedValueEventArgs> ledValueMapping;
        /// <summary>
        /// mappingDictionary must be non-null, because display updates look it up without a check.
        /// </summary>
        public MappedLedValueSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            string mappedLedSwitchFunctionName, Dictionary<LedStatus,LedValueEventArgs> mappingDictionary,
            string[] mappedLedSwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.LocalServer)
        {
            Assigner assigner = Assigner.TheAssigner;

            this.ledValueMapping = mappingDictionary;
            // True only when no legends were given. It is recorded before the default legend
            // replaces null.
            this.passLegendsThrough = mappedLedSwitchFunctionLegends == null;

            string[] myMappedLedSwitchFunctionLegends = mappedLedSwitchFunctionLegends ?? defaultLegends;

            // E.g. a function named "Fader" gives the control name
            // "FaderMappedLedValueSwitchControl".
            string mappedLedSwitchControlName = mappedLedSwitchFunctionName + "MappedLedValueSwitchControl";
            //create the control
            this.control = new MappedLedValueSwitchControl(mappedLedSwitchControlName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex,
                                                                   this);
            //make the function
            this.function = new MappedLedValueSwitchFunction(mappedLedSwitchFunctionName,originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex,
                                                                   this, myMappedLedSwitchFunctionLegends);
            //and assign everything
            FunctionId functionId = new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular,
                                                     originalFunctionIndex);
            // Runs last so the control and function fields are set before the control can receive
            // Display or Prepare calls.
            assigner.AssignById(this.control, functionId, originalFunctionLocation);
        }
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MappedLedValueSwitch");
        private static readonly string[] defaultLegends = new[] { "----" };

        public bool PassLegendsThrough
        {
            get { return this.passLegendsThrough; }
        }
        public AssignerFunction MappedLedAssignerFunction
        {
            get { return function; }
        }

        #region Hardware Interaction

        /// <summary>
        /// Example: if the table maps LedStatus.On to some args M, every On from the original is
        /// shown as M, while statuses with no entry pass through as they came.
        /// </summary>
        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            LedValueEventArgs value;
            // The lookup uses only LedStatus. Other properties of the incoming value play no part
            // in choosing the replacement, and a matched value is replaced whole.
            if (this.ledValueMapping.TryGetValue(ledValueEventArgs.LedStatus, out value))
            {
                this.function.SendToDisplays(value);
            }
            else
            {
                this.function.SendToDisplays(ledValueEventArgs);
            }


        }
        #endregion

        #region Nested Types

        #region Nested type: MappedLedValueSwitchControl

        protected class MappedLedValueSwitchControl : AssignerControl
        {
            private readonly MappedLedValueSwitch adaptor;
            public MappedLedValueSwitchControl(string name, AssignerRegularity regularity, int regular, int index,
                                                 MappedLedValueSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                this.adaptor = adaptor;
            }
            #region Hardware Interaction

            /// <summary>
            /// Non-LED values are logged as errors and never reach the mapping or the displays.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                LedValueEventArgs ledValueEventArgs = e as LedValueEventArgs;

                if (ledValueEventArgs == null)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MappedLedValueSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                }
                else this.adaptor.ControlDispayValueChanged(ledValueEventArgs);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Passes the prepare data on with the new function and the legend flag, so the new
                // function is prepared along with the original.
                HelperFunctions.PassOnPrepareData(e, adaptor.function, adaptor.PassLegendsThrough, true, true);
            }

            #endregion

        }

        #endregion Nested type: MappedLedValueSwitchControl
        #region Nested type: MappedLedValueSwitchFunction

        protected class MappedLedValueSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;
            private readonly MappedLedValueSwitch adaptor;
            public MappedLedValueSwitchFunction(string functionToCreateName,
                                                  AssignerRegularity functionToCreateRegularity,
                                                  int functionToCreateRegular,
                                                  int functionToCreateIndex,
                                                  MappedLedValueSwitch adaptor, string[] legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.TextFull, null)
            {
                this.adaptor = adaptor;
                AddLegends(legends);
            }
            /// <summary>
            /// There is no type check here: any ValueEventArgs, switch or not, goes straight to the
            /// original function through the control.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                adaptor.control.Send(e);
            }
        }

        #endregion Nested type: MappedLedValueSwitchFunction

        #endregion

    }
}
