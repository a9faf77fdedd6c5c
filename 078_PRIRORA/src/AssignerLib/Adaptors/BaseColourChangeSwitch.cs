/*
 * Offers an existing function again under a new name with a different base LED colour. The
 * constructor builds a control and a function that share the original's regularity, regular and
 * index, then assigns the control to the original function. LED values the original shows arrive
 * at the control's Display and go out unchanged to the new function's displays. Input on the new
 * function goes back through the control to the original. Prepare data from the original is handed
 * on to the new function.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class BaseColourChangeSwitch
    {
        #region Sub-Class BaseColourChangeSwitchControl


        /// <summary>
        /// Assigned to the original function; it forwards the original's display values and prepare
        /// data to the adaptor's function.
        /// </summary>
        protected class BaseColourChangeSwitchControl : AssignerControl
        {
            private readonly BaseColourChangeSwitch m_adaptor;

            public BaseColourChangeSwitchControl(string name, AssignerRegularity regularity, int regular, int index, BaseColourChangeSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                var castE = e as LedValueEventArgs;
                // Only LED values can reach the recoloured function. Any other value type is
                // logged as an error and dropped, so the function's displays keep their last
                // state.
                if (castE == null)
                {
                    s_logger.TraceEvent(TraceEventType.Error, 0, "BaseColourChangeSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(),
                        typeof(LedValueEventArgs));
                    return;
                }
                m_adaptor.ControlDispayValueChanged(castE);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // The legend flag comes from PassLegendsThrough, which is true only when the
                // adaptor was built without legends of its own.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_adaptorFunction, m_adaptor.PassLegendsThrough, false, true, true);
            }
        }
        #endregion

        #region Sub-Class BaseColourChangeSwitchFunction
        /// <summary>
        /// The function users see. It is created with the new base colour and the legends chosen in
        /// the adaptor constructor.
        /// </summary>
        protected class BaseColourChangeSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;
            private readonly BaseColourChangeSwitch m_adaptor;

            public BaseColourChangeSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, BaseColourChangeSwitch adaptor, string[] legends, LedColourType baseColour)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Led, null, InputValidity.InputValid, OutputValidity.OutputValid,
                    DisplayUnits.None, baseColour, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }
            protected internal override void Input(ValueEventArgs e)
            {
                s_logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                // Input is forwarded as it is, so operating the new function acts on the original
                // function.
                m_adaptor.m_adaptorControl.Send(e);
            }
        }
        #endregion

        private static readonly SeverityTraceSource s_logger = new SeverityTraceSource("BaseColourChangeSwitch");
        private static readonly string[] defaultLegends = { "----"};
        private readonly BaseColourChangeSwitchControl m_adaptorControl;
        private readonly BaseColourChangeSwitchFunction m_adaptorFunction;
        private readonly bool m_passLegendsThrough;
        private readonly object m_lock = new object();

        public BaseColourChangeSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string recolouredSwitchFunctionName,
            LedColourType newBaseColour, string[] baseColourChangeSwitchFunctionLegends = null, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.RemoteFunction)
        {
            Assigner assigner = Assigner.TheAssigner;

            // Supplying any legend array, even an empty one, turns pass-through off; only null
            // turns it on.
            m_passLegendsThrough = baseColourChangeSwitchFunctionLegends == null;

            string[] colourLegends = baseColourChangeSwitchFunctionLegends ?? defaultLegends;


            // For example, a function named "Rec" gets a control named
            // "RecBaseColourChangeSwitchControl".
            string adaptorControlName = recolouredSwitchFunctionName + "BaseColourChangeSwitchControl";
            m_adaptorControl = new BaseColourChangeSwitchControl(adaptorControlName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex, this);
            // Both objects are built before the assignment below, because the control's Display
            // and Prepare reach m_adaptorFunction through this adaptor and need it set.
            m_adaptorFunction = new BaseColourChangeSwitchFunction(recolouredSwitchFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex, this, colourLegends, newBaseColour);
            // assign the original function the control
            var functionId = new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex);
            assigner.AssignById(m_adaptorControl, functionId, originalFunctionLocation);
        }

        public bool PassLegendsThrough => m_passLegendsThrough;

        public AssignerFunction MomentaryAssignerFunction => m_adaptorFunction;

        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // Re-sends the original's LED event to the new function's displays without altering
            // the event object.
            m_adaptorFunction.SendToDisplays(ledValueEventArgs);
        }

    }
}
