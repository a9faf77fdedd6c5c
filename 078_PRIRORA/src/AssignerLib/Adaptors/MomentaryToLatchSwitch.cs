/*
 * Presents an existing assigner function to surfaces as a new function, and changes how presses
 * and releases are reported to it. A private control is assigned to the original function, and a
 * new function, exposed through LatchingAssignerFunction, takes surface input. The control records
 * the original's last output validity from Prepare and its last LED value from Display. The
 * function reads both through IsValidAndUnlit to decide whether a release is reported as Released
 * or Unlatched. Press timing kept in the function decides whether a later Unlatched from the
 * surface is forwarded at all.
 */
using System;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class MomentaryToLatchSwitch
    {
        private readonly MomentaryToLatchSwitchControl control;
        private readonly MomentaryToLatchSwitchFunction function;
        /// <summary>
        /// When false, Unlatched input from surfaces is never forwarded. When true, it is forwarded
        /// only within UnlatchWindowMilliseconds of the press.
        /// </summary>
        private readonly bool pressMomentaryHoldLatching;
        private readonly bool passLegendsThrough;
        /// <summary>
        /// Holds the type's default until the first Prepare, then the OutputValid value of the
        /// latest prepare data.
        /// </summary>
        private OutputValidity controlLastOutputValidity;
        /// <summary>
        /// Null until the first LED value arrives from the original function.
        /// </summary>
        private LedValueEventArgs controlLastDisplayValue;

        /// <summary>
        /// Packs the four identity arguments into a FunctionId and defers to the other constructor.
        /// </summary>
        public MomentaryToLatchSwitch(string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            string latchingSwitchFunctionName,
            bool pressMomentaryHoldLatching = false,
            string[] latchingSwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.LocalServer)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), latchingSwitchFunctionName, pressMomentaryHoldLatching, latchingSwitchFunctionLegends, originalFunctionLocation)
        {}
        public MomentaryToLatchSwitch(FunctionId originalFunctionId, string latchingSwitchFunctionName,
            bool pressMomentaryHoldLatching = false,
            string[] latchingSwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.LocalServer)
        {
            Assigner assigner = Assigner.TheAssigner;
            this.pressMomentaryHoldLatching =pressMomentaryHoldLatching;
            // Set from the caller's argument before the default legend replaces null, so it means
            // no legends were given.
            this.passLegendsThrough = latchingSwitchFunctionLegends == null;
            string[] myLatchingSwitchFunctionLegends = latchingSwitchFunctionLegends ?? defaultLegends;
            //create the control
            this.control = new MomentaryToLatchSwitchControl(latchingSwitchFunctionName + "MomentaryToLatchSwitchControl", originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                                                                   this);
            //make the function
            this.function = new MomentaryToLatchSwitchFunction(latchingSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                                                                   this,myLatchingSwitchFunctionLegends);
            //and assign everything
            assigner.AssignById(this.control, originalFunctionId,originalFunctionLocation);
        }
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MomentaryToLatchSwitch");
        private static readonly string[] defaultLegends = new[] {"----"};
        public bool PassLegendsThrough
        {
            get { return this.passLegendsThrough; }
        }
        public AssignerFunction LatchingAssignerFunction
        {
            get { return function; }
        }
        private OutputValidity ControlLastOutputValidity
        {
            get { return controlLastOutputValidity; }
            set { this.controlLastOutputValidity = value; }
        }
        private LedValueEventArgs ControlLastDisplayValue
        {
            get { return controlLastDisplayValue; }
            set { this.controlLastDisplayValue = value; }
        }

        /// <summary>
        /// Short-circuit order matters: the last display value is read only when the output is
        /// Valid, and a Valid output with no display value yet counts as unlit.
        /// </summary>
        private bool IsValidAndUnlit
        {
            get { return this.ControlLastOutputValidity == OutputValidity.Valid &&
                         (this.ControlLastDisplayValue == null || this.ControlLastDisplayValue.LedStatus != LedStatus.On);
            } 
        }

        #region Hardware Interaction

        /// <summary>
        /// The value is recorded after it is forwarded, and IsValidAndUnlit reads it on the next
        /// Released.
        /// </summary>
        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            this.function.SendToDisplays(ledValueEventArgs);
            this.ControlLastDisplayValue = ledValueEventArgs;
        }

        #endregion

        #region Nested Types

        #region Nested type: MomentaryToLatchSwitchControl

        protected class MomentaryToLatchSwitchControl : AssignerControl
        {
            private readonly MomentaryToLatchSwitch adaptor;
            public MomentaryToLatchSwitchControl(string name, AssignerRegularity regularity, int regular, int index,
                                                 MomentaryToLatchSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                this.adaptor = adaptor;
            }
            /// <summary>
            /// Anything other than an LedValueEventArgs is logged, and it is neither displayed nor
            /// recorded.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                LedValueEventArgs ledValueEventArgs= e as LedValueEventArgs;

                if (ledValueEventArgs == null)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MomentaryToLatchSwitchControl.MomentaryToLatchSwitchControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof (LedValueEventArgs));
                }
                else this.adaptor.ControlDispayValueChanged(ledValueEventArgs);
            }
            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, adaptor.function, adaptor.PassLegendsThrough, true, true);
                // Recorded after the prepare data is passed on, giving IsValidAndUnlit the
                // original function's latest validity.
                this.adaptor.ControlLastOutputValidity = e.OutputValid;
            }
        }

        #endregion Nested type: MomentaryToLatchSwitchControl
        #region Nested type: MomentaryToLatchSwitchFunction

        protected class MomentaryToLatchSwitchFunction : AssignerFunction
        {
            /// <summary>
            /// The most ticks allowed from a press to an Unlatched for that Unlatched to be
            /// forwarded.
            /// </summary>
            private const double UnlatchWindowMilliseconds = 300.0;

            /// <summary>
            /// Tick count of the latest Pressed. It is cleared by Unlatched.
            /// </summary>
            private int? pressTime;
            /// <summary>
            /// Copy of pressTime taken at Released, so the Unlatched check times from the press
            /// that came before the release.
            /// </summary>
            private int? releasePressTime;
            private readonly MomentaryToLatchSwitch adaptor;

            public MomentaryToLatchSwitchFunction(string functionToCreateName,
                                                  AssignerRegularity functionToCreateRegularity,
                                                  int functionToCreateRegular,
                                                  int functionToCreateIndex,
                                                  MomentaryToLatchSwitch adaptor, string[] legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.TextFull, null)
            {
                this.adaptor = adaptor;
                AddLegends(legends);
            }
            protected internal override void Input(ValueEventArgs e)
            {
                SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
                if (switchValueEventArgs == null)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MomentaryToLatchSwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }

                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.Pressed:
                        this.pressTime = Environment.TickCount;
                        this.SendViaControl(switchValueEventArgs);
                        break;
                    case SwitchEventType.Released:
                        // If no Pressed was seen since the last Unlatched, this copies null, and a
                        // following Unlatched is dropped.
                        this.releasePressTime = pressTime;
                        // A valid output whose LED is not On turns the release into Unlatched.
                        // Otherwise a fresh Released is sent. Both carry the incoming surface id.
                        if (adaptor.IsValidAndUnlit)
                        {
                            SwitchValueEventArgs intendedValueEventArgs = new SwitchValueEventArgs(SwitchEventType.Unlatched, switchValueEventArgs.SurfaceId);
                            SendViaControl(intendedValueEventArgs);
                        }
                        else
                        {
                            SwitchValueEventArgs intendedValueEventArgs = new SwitchValueEventArgs(SwitchEventType.Released, switchValueEventArgs.SurfaceId);
                            SendViaControl(intendedValueEventArgs);
                        }

                        break;
                    case SwitchEventType.Unlatched:
                        if (adaptor.pressMomentaryHoldLatching)
                        {                        
                            // Elapsed ticks are measured from the press, not the release. Example:
                            // Pressed at tick 1000 and Unlatched at tick 1250 gives 250 <= 300, so
                            // it is forwarded. At tick 1400 the gap is 400, so it is dropped.
                            if (this.releasePressTime != null && Environment.TickCount - this.releasePressTime <= UnlatchWindowMilliseconds)
                            {
                                this.SendViaControl(switchValueEventArgs);
                            }
                        }
                        // Both times are cleared on every Unlatched, forwarded or not, so the next
                        // Unlatched needs a fresh press and release.
                        this.releasePressTime = null;
                        this.pressTime = null;
                        break;
                    default:
                        // Other switch events reach the original unchanged and leave the stored
                        // times alone.
                        this.SendViaControl(switchValueEventArgs); 
                        break;
                }
            }
            private void SendViaControl(SwitchValueEventArgs args)
            {
                this.adaptor.control.Send(args);
            }

        }

        #endregion Nested type: MomentaryToLatchSwitchFunction

        #endregion

    }
}
