/*
 * Creates a function that mirrors the display values and prepare data received by its control. The
 * input and output validity of that function can be switched off by the LED state of one or two
 * other functions. The constructor builds the control and function pair from the given prefix and
 * subscribes to display changes of the input-disable function, the output-disable function, or
 * both. Each LED change updates InputDisabled or OutputDisabled and then calls RebuildDomain.
 * RebuildDomain combines those flags with the last prepare data from the parent to set the
 * function's validity, so validity can change without a new Prepare.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
	public class DisableableSwitchControl
	{
        #region Sub-Classes

        #region Sub-Class DisableableSwitchControlFunction
        /// <summary>
        /// Starts with input and output invalid; RebuildDomain later sets the real validity.
        /// </summary>
        protected class DisableableSwitchControlFunction : AssignerFunction
        {
            private readonly DisableableSwitchControl m_adaptor;

            public DisableableSwitchControlFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, DisableableSwitchControl adaptor,
                string[] initialLegends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Led, null, InputValidity.InputInvalid, OutputValidity.OutputInvalid,
                    DisplayUnits.None, LedColourType.LedBlack, true)
            {
                m_adaptor = adaptor;
                AddLegends(initialLegends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                s_logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                // Input goes through the control unchanged. Validity is applied by RebuildDomain
                // and is not checked here.
                m_adaptor.m_adaptorControl.Send(e);
            }
        }
        #endregion

        #region Sub-Class DisableableSwitchControlControl

        protected class DisableableSwitchControlControl : AssignerControl
        {
            protected readonly DisableableSwitchControl m_adaptor;
            /// <summary>
            /// Null until the first Prepare; RebuildDomain treats null as both directions being
            /// invalid.
            /// </summary>
            private PrepareEventArgs m_parentsPreparedata;

            public DisableableSwitchControlControl(string name, AssignerRegularity regularity, int regular, int index, DisableableSwitchControl adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                m_adaptor.ControlDisplayValueChanged(e);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // The stored clone is what RebuildDomain reads each time a disable LED changes
                // later.
                m_parentsPreparedata = (PrepareEventArgs) e.Clone();
                // Validity is set on the function first, then the stored data is passed on with
                // the last two flags false.
                RebuildDomain();
                HelperFunctions.PassOnPrepareData(m_parentsPreparedata, m_adaptor.m_adaptorFunction, true, true, false, false);
            }

            internal void RebuildDomain()
            {
                // Example: the parent reports InputValid but the input-disable LED is off, so
                // InputDisabled is true and the function gets InputInvalid. When the LED turns on
                // while the parent still reports InputValid, InputValid is set again.
                InputValidity parentsInputValidity = m_adaptor.InputDisabled || m_parentsPreparedata == null ? InputValidity.InputInvalid : m_parentsPreparedata.InputValid;
                OutputValidity parentsOutputValidity = m_adaptor.OutputDisabled || m_parentsPreparedata == null ? OutputValidity.OutputInvalid : m_parentsPreparedata.OutputValid;

                m_adaptor.m_adaptorFunction.SetInputValidity(parentsInputValidity, true);
                m_adaptor.m_adaptorFunction.SetOutputValidity(parentsOutputValidity, true);
            }
        }
        #endregion
        #endregion

        private static readonly SeverityTraceSource s_logger = new SeverityTraceSource("DisableableSwitchControl");
        /// <summary>
        /// The function's legends start as a single empty string.
        /// </summary>
        private static readonly string[] initialLegends = { "" };
        private readonly DisableableSwitchControlControl m_adaptorControl;
        private readonly DisableableSwitchControlFunction m_adaptorFunction;
        private bool m_inputDisabled;
        private bool m_outputDisabled;

        public DisableableSwitchControl(string wrappedPrefix, AssignerRegularity regularity, int regular, int index,
            FunctionId disableInputFunctionId = null, FunctionId disableOutputFunctionId = null)
        {
            // At least one disable source is required. Otherwise both flags stay false and the
            // adaptor only copies the parent's validity.
            PriroraAssert.Assert(disableInputFunctionId!=null || disableOutputFunctionId!=null, "DisableableSwitchControl expected to have an disable input or output functionId");

            string[] localInitialLegends = initialLegends;

            // create the adaptor variant of a momentary switch
            m_adaptorControl = new DisableableSwitchControlControl(wrappedPrefix + ".DisableableSwitchControl", regularity, regular, index, this);
            m_adaptorFunction = new DisableableSwitchControlFunction(wrappedPrefix + ".DisableableSwitchFunction", regularity, regular, index, this, localInitialLegends);

            if (disableInputFunctionId != null)
            {
                // Listens to the input-disable function's display; that function's LED state
                // drives InputDisabled.
                var isInputDisableFunction = new EventAssignerControl(wrappedPrefix + ".IsInputDisabled", regularity, regular, index);
                isInputDisableFunction.DisplayChanged += OnInputDisabledDisplayChanged;
                Assigner.TheAssigner.AssignById(isInputDisableFunction, disableInputFunctionId, AssignerFunctionLocation.RemoteFunction);
            }

            if (disableOutputFunctionId != null)
            {
                var isOutputDisableFunction = new EventAssignerControl(wrappedPrefix + ".IsOutputDisabled", regularity, regular, index);
                isOutputDisableFunction.DisplayChanged += OnOutputDisabledDisplayChanged;
                Assigner.TheAssigner.AssignById(isOutputDisableFunction, disableOutputFunctionId, AssignerFunctionLocation.RemoteFunction);
            }
        }

        /// <summary>
        /// Both flags start false, so both directions follow the parent's validity until the first
        /// LED event arrives.
        /// </summary>
        internal bool InputDisabled
        {
            get { return m_inputDisabled; }
            private set { m_inputDisabled = value; }
        }

        internal bool OutputDisabled
        {
            get { return m_outputDisabled; }
            private set { m_outputDisabled = value; }
        }

        #region eventhandlers


        private void OnInputDisabledDisplayChanged(object sender, ValueEventArgs e)
        {
            var args = e as LedValueEventArgs;
            if (args == null)
            {
                s_logger.TraceEvent(TraceEventType.Warning, 0, $"InputValidity Unexpected ValueEventArgs. Expected LedValueEventArgs, got {e}");
                return;
            }
            // Only LedOn keeps input enabled; LedOff and any other status disable it. Non-LED
            // values are logged and ignored, leaving the flag unchanged.
            InputDisabled = args.LedStatus != LedStatus.LedOn;
            m_adaptorControl.RebuildDomain();
        }
        private void OnOutputDisabledDisplayChanged(object sender, ValueEventArgs e)
        {
            var args = e as LedValueEventArgs;
            if (args == null)
            {
                s_logger.TraceEvent(TraceEventType.Warning, 0, $"OutputValidity Unexpected ValueEventArgs. Expected LedValueEventArgs, got {e}");
                return;
            }
            // Same rule as for input: only LedOn keeps output enabled.
            OutputDisabled = args.LedStatus != LedStatus.LedOn;
            m_adaptorControl.RebuildDomain();
        }
        #endregion


        protected void ControlDisplayValueChanged(ValueEventArgs valueEventArgs)
		{
		    // Called from the control's Display; any value type is forwarded to the function's
		    // displays.
		    m_adaptorFunction.SendToDisplays(valueEventArgs);
		}
	}
}
