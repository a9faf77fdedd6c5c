/*
 * Wraps an existing switch function in a new one with the opposite sense. Presses and releases are
 * swapped on the way in, and LED on and off are swapped on the way out. The constructor pairs an
 * InvertSwitchControl, assigned to the original function, with an InvertSwitchFunction that shares
 * its regularity, regular and index. The control keeps the last prepare data, so
 * ControlDisplayValueChanged can tell whether the original's output is valid. While it is not
 * valid, the new function shows a plain On value. With outputAlwaysValid set, the control pushes
 * that On value as soon as prepare data reports invalid output.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class InvertSwitch
    {
        #region Sub-Class InvertSwitchControl


        protected class InvertSwitchControl : AssignerControl
        {
            protected InvertSwitch m_adaptor;
            private PrepareEventArgs m_prepareEventArgs;

            public InvertSwitchControl(string name, AssignerRegularity regularity, int regular, int index, InvertSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            /// <summary>
            /// True only after a Prepare whose OutputValid is OutputValid.
            /// </summary>
            public bool DisplayDataValid => m_prepareEventArgs != null && m_prepareEventArgs.OutputValid == OutputValidity.OutputValid;

            public override void Display(ValueEventArgs e)
            {
                var castE = e as LedValueEventArgs;
                // Non-LED values are logged as errors and dropped.
                if (castE == null)
                {
                    s_logger.TraceEvent(TraceEventType.Error, 0, "InvertSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(),
                        typeof(LedValueEventArgs));
                    return;
                }
                m_adaptor.ControlDisplayValueChanged(castE);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Stored before the display push below, so DisplayDataValid reflects this prepare
                // data.
                m_prepareEventArgs = e;
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_adaptorFunction, m_adaptor.PassLegendsThrough, true, !m_adaptor.m_outputAlwaysValid, true);
                // Example: outputAlwaysValid is true and the parent reports invalid output.
                // DisplayDataValid is then false, so the null argument is never read and the
                // displays get LedValueEventArgs.On.
                if (m_adaptor.m_outputAlwaysValid && e.OutputValid != OutputValidity.OutputValid)
                {
                    m_adaptor.ControlDisplayValueChanged(null);
                }
            }
        }

        #endregion

        #region Sub-Class InvertSwitchFunction
        /// <summary>
        /// The function users see. It has a black LED base colour and the legends chosen in the
        /// adaptor constructor.
        /// </summary>
        protected class InvertSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;
            protected InvertSwitch m_adaptor;

            public InvertSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, InvertSwitch adaptor, string[] legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Led, null, InputValidity.InputValid, OutputValidity.OutputValid,
                    DisplayUnits.None, LedColourType.LedBlack, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                var correctedArgs = e;
                var castArgs = e as SwitchValueEventArgs;
                if (castArgs != null)
                {
                    // Only Pressed and Released are swapped, and the new args keep the original
                    // SurfaceId. Other switch values and non-switch args pass through unchanged.
                    if (castArgs.SwitchValue == SwitchEventType.Released)
                    {
                        correctedArgs = new SwitchValueEventArgs(SwitchEventType.Pressed, castArgs.SurfaceId);
                    }
                    else if (castArgs.SwitchValue == SwitchEventType.Pressed)
                    {
                        correctedArgs = new SwitchValueEventArgs(SwitchEventType.Released, castArgs.SurfaceId);
                    }
                }
                s_logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", correctedArgs);
                m_adaptor.m_adaptorControl.Send(correctedArgs);
            }
        }
        #endregion
        private static readonly SeverityTraceSource s_logger = new SeverityTraceSource("InvertSwitch");
        private static readonly string[] defaultLegends = {"----"};
	    private readonly InvertSwitchControl m_adaptorControl;
	    private readonly InvertSwitchFunction m_adaptorFunction;
        private readonly bool m_passLegendsThrough;
        /// <summary>
        /// The default differs by constructor: false in the FunctionId overload and true in the
        /// name-based overload.
        /// </summary>
        private readonly bool m_outputAlwaysValid;
        private readonly object m_lock = new object();

        public InvertSwitch(FunctionId originalFunctionId, string invertSwitchFunctionName, string[] invertSwitchFunctionLegends = null, bool outputAlwaysValid = false, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.RemoteFunction)
        {
            Assigner assigner = Assigner.TheAssigner;
            m_outputAlwaysValid = outputAlwaysValid;
            // Only null legends turn on pass-through; "----" is then used for the function's own
            // legends.
            m_passLegendsThrough = invertSwitchFunctionLegends == null;

            string[] legends = invertSwitchFunctionLegends ?? defaultLegends;

            string adaptorControlName = invertSwitchFunctionName + "InvertSwitchControl";
            m_adaptorControl = new InvertSwitchControl(adaptorControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            m_adaptorFunction = new InvertSwitchFunction(invertSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, legends);
            // assign the original function the control
            assigner.AssignById(m_adaptorControl, originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// Builds the FunctionId from its parts and delegates to the constructor above. Note that
        /// outputAlwaysValid defaults to true here.
        /// </summary>
        public InvertSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, 
            string invertSwitchFunctionName, string[] invertSwitchFunctionLegends = null, bool outputAlwaysValid = true, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.RemoteFunction)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), invertSwitchFunctionName, invertSwitchFunctionLegends, outputAlwaysValid, originalFunctionLocation)
        {
            m_outputAlwaysValid = outputAlwaysValid;
        }

        public bool PassLegendsThrough => m_passLegendsThrough;

	    public AssignerFunction InvertedAssignerFunction => m_adaptorFunction;

	    public FunctionId InvertedFunctionId => m_adaptorFunction.Id;

        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            LedValueEventArgs toSend;
            // With valid output, On becomes Off and Off becomes On, keeping both colours; any
            // other status is sent unchanged. With invalid or missing prepare data, On is shown
            // whatever the original reports.
            if (m_adaptorControl.DisplayDataValid)
            {
                toSend = ledValueEventArgs;
                if (ledValueEventArgs.LedStatus == LedStatus.LedOn)
                {
                    toSend = new LedValueEventArgs(LedStatus.LedOff, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                }
                else if (ledValueEventArgs.LedStatus == LedStatus.LedOff)
                {
                    toSend = new LedValueEventArgs(LedStatus.LedOn, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                }
            }
            else
            {
                toSend = LedValueEventArgs.On;
            }
            m_adaptorFunction.SendToDisplays(toSend);
        }
	}
}
