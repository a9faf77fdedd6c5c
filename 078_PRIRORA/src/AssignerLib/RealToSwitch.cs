using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Takes a RealValueEventArgs input from an external control (such as an analogue input, a counter, or
    /// the output of a mathematical function) and lights an on-screen switch function if the input is within the specified
    /// tolerance of the specified switch value.
    /// </summary>
    /// <remarks>
    /// Output from the switch function (ie if someone presses it) causes the specified realValue to be sent
    /// from the real control.
    /// </remarks>
    public class RealToSwitch
    {
        /// <summary> Default ledTolerance is 1e-7. </summary>
        public const double DefaultLedTolerance = 1e-7;

        /// <summary>
        /// Receives the real value from the assigned function; its Display drives the LED and its
        /// Send carries the value back out when the switch is pressed.
        /// </summary>
        readonly RealControl m_control;                 // Receives RealValueEventArgs.
        /// <summary>
        /// The on-screen switch built here; its LED follows the real input and its presses trigger
        /// SendSwitchValue.
        /// </summary>
        readonly RealSwitchFunction m_switchFunction;   // Takes a SwitchValueEventArgs input.

        /// <summary>
        /// Both the value compared against for the LED and the value sent when the switch is
        /// pressed.
        /// </summary>
        readonly double m_switchValue;                  // if m_control received value == +- m_tolerance the Switch function is On.
        /// <summary>
        /// Strict bound: a difference exactly equal to the tolerance leaves the LED off.
        /// </summary>
        readonly double m_ledTolerance;                 // tolerance for the LED.

        readonly LedValueEventArgs m_ledOn;
        readonly LedValueEventArgs m_ledOff;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="realFunctionName">The name of the Real Value and SwitchProvider.</param>
        /// <param name="switchFunctionName">Will be postfixed with RealToSwitchControl to create the control name of the RealControl.</param>
        /// <param name="switchFunctionLegends">Will be converted to legends for the switch.</param>
        /// <param name="realValue">If the received value is == realValue then the LED will be turned on.</param>
        /// <param name="onLedValue">What LedValueEventArgs to send if realValue == RealValue.  If not specified (ie null, the default) LedValueEventArgs.On will be sent.</param>
        /// <param name="offLedValue">What LedValueEventArgs to send if realValue != RealValue.  If not specifiec (ie null, the default) LedValueEventArgs.Off will be sent.</param>
        /// <param name="ledTolerance">The tolerance around realValue will cause the LED to turn on.  Defaults to DefaultTolerance (1e-7).</param>
        /// <param name="switchFunctionBaseColour">The base colour of the switch provider.  If null (not specified) LedColourType.Green will be used.</param>
        public RealToSwitch(
            string realFunctionName,
            AssignerRegularity realFunctionRegularity,
            int realFunctionRegular,
            int realFunctionIndex,
            string switchFunctionName,
            string[] switchFunctionLegends,
            double realValue,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null,
            AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Panel,
            double ledTolerance = DefaultLedTolerance,
            LedColourType? switchFunctionBaseColour = null)
            : this(
            new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
            switchFunctionName, switchFunctionLegends, realValue, onLedValue, offLedValue, realFunctionLocation, ledTolerance, switchFunctionBaseColour)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="realFunctionId">The id of the AssignerFunction receiving the real value.</param>
        /// <param name="switchFunctionName">The name of the SwitchProviding AssignerFunction that will be created.</param>
        /// <param name="switchFunctionLegends">Will be converted to legends for the switch.</param>
        /// <param name="realValue">If the received value is == realValue then the LED will be turned on.</param>
        /// <param name="onLedValue">What LedValueEventArgs to send if realValue == RealValue.  If not specified (ie null, the default) LedValueEventArgs.On will be sent.</param>
        /// <param name="offLedValue">What LedValueEventArgs to send if realValue != RealValue.  If not specifiec (ie null, the default) LedValueEventArgs.Off will be sent.</param>
        /// <param name="ledTolerance">The tolerance around realValue will cause the LED to turn on.  Defaults to DefaultTolerance (1e-7).</param>
        /// <param name="switchFunctionBaseColour">The base colour of the switch provider.  If null (not specified) LedColourType.Green will be used.</param>
        public RealToSwitch(
            FunctionId realFunctionId,
            string switchFunctionName,
            string[] switchFunctionLegends,
            double realValue,
            LedValueEventArgs onLedValue = null,
            LedValueEventArgs offLedValue = null,
            AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Panel,
            double ledTolerance = DefaultLedTolerance,
            LedColourType? switchFunctionBaseColour = null)
        {
            // Substituting the defaults here means UpdateLed never has to handle a null LED state.
            m_ledOn = onLedValue ?? LedValueEventArgs.On;
            m_ledOff = offLedValue ?? LedValueEventArgs.Off;
            m_switchValue = realValue;
            m_ledTolerance = ledTolerance;

            // The control name is derived from the switch name, so two instances with the same
            // switch name produce the same control name.
            string realControlName = switchFunctionName + "RealToSwitchControl";

            // The control and the switch function both share the real function's regularity,
            // regular and index.
            m_control = new RealControl(realControlName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);

            m_switchFunction = new RealSwitchFunction(
                switchFunctionName,
                realFunctionId.Regularity,
                realFunctionId.Regular,
                realFunctionId.Index,
                switchFunctionLegends,
                this,
                switchFunctionBaseColour ?? LedColourType.Green);
            // Assignment happens last, after every field is set, so a Display or Prepare arriving
            // during assignment finds m_switchFunction and the LED values ready.
            Assigner.TheAssigner.AssignById(m_control, realFunctionId, realFunctionLocation);
        }

        /// <summary>
        /// The switch function.
        /// </summary>
        public AssignerFunction SwitchFunction { get { return m_switchFunction; } }

        /// <summary>
        /// Picks the LED state from the distance to m_switchValue. With the default tolerance 1e-7
        /// and a switch value of 3, an input of 3.00000005 lights the LED and 3.0000002 does not.
        /// </summary>
        void UpdateLed(double value)
        {
            // Math.Abs makes the tolerance symmetric. A NaN input fails the comparison and always
            // gives m_ledOff.
            var ledToSend = Math.Abs(value - m_switchValue) < m_ledTolerance ? m_ledOn : m_ledOff;

            m_switchFunction.SetLedState(ledToSend);
        }

        /// <summary>
        /// The surface id is passed through so the outgoing value carries the surface that pressed
        /// the switch.
        /// </summary>
        void SendSwitchValue(short surfaceId)
        {
            var arg = new RealValueEventArgs(m_switchValue, surfaceId);

            m_control.Send(arg);
        }

        #region Nested Types

        /// <summary>
        /// Bridges the assigned real function to the outer object. It holds no state of its own
        /// beyond the back reference.
        /// </summary>
        protected class RealControl : AssignerControl
        {
            readonly RealToSwitch m_outer;
            public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToSwitch outer)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_outer = outer;
            }

            /// <summary>
            /// Anything other than a real value is traced and ignored, so the LED keeps its last
            /// state.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                var rvea = e as RealValueEventArgs;
                if (rvea == null)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RealToSwitch.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());

                    return;
                }

                m_outer.UpdateLed(rvea.RealValue);
            }

            /// <summary>
            /// Prepare data from the real function is forwarded unchanged to the switch function,
            /// so the switch takes on the real function's validity.
            /// </summary>
            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, m_outer.m_switchFunction);
            }
        }

        /// <summary>
        /// Switch-style function whose output is required and whose input is optional, shown with
        /// On/Off units.
        /// </summary>
        protected class RealSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;
            readonly RealToSwitch m_outer;

            public RealSwitchFunction(
                string functionToCreateName,
                AssignerRegularity functionToCreateRegularity,
                int functionToCreateRegular,
                int functionToCreateIndex,
                string[] legends,
                RealToSwitch outer,
                LedColourType baseColour)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                DisplayAs.Switch,
                null, InputValidity.Optional, OutputValidity.Required, DisplayUnits.On_Off, baseColour, true /* allowLabelSync */)
            {
                m_outer = outer;
                AddLegends(legends);
            }

            /// <summary>
            /// Only Press and ChangeToLatched send the value. Release and other events are accepted
            /// but do nothing, so one press sends exactly one value.
            /// </summary>
            protected internal override void Input(ValueEventArgs e)
            {
                var sea = e as SwitchValueEventArgs;
                if (sea == null)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RealToSwitch.Function received invalid input {0}", e);

                    return;
                }

                if (sea.SwitchValue == SwitchEventType.Press ||
                    sea.SwitchValue == SwitchEventType.ChangeToLatched)
                {
                    // The surface id is narrowed to short, which is what RealValueEventArgs takes
                    // here.
                    m_outer.SendSwitchValue((short)sea.SurfaceId);
                }
            }

            public void SetLedState(LedValueEventArgs newLedState)
            {
                SendToDisplays(newLedState);
            }
        }
        #endregion

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToSwitch");
    }
}
