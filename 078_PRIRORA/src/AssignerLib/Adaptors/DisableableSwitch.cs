/*
 * Wraps an existing function in a new one that can be switched between enabled and disabled. The
 * constructor pairs a control, assigned to the original function, with a
 * DisableableAssignerFunction that shares its regularity, regular and index. Display values and
 * prepare data from the original flow through the control to the new function. Input on the new
 * function goes back through the control. SetAdaptorFunctionDisable changes only the new
 * function's enable state and does not touch the control.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
	public class DisableableSwitch
	{
		#region Sub-Classes

        #region Sub-Class DisableableSwitchFunction
        /// <summary>
        /// The function users see. It starts with a black LED colour and the "----" legends.
        /// </summary>
        protected class DisableableSwitchFunction : DisableableAssignerFunction
        {
            private readonly DisableableSwitch m_adaptor;

            public DisableableSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, DisableableSwitch adaptor,
                string[] initialLegends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Led, null, InputValidity.InputValid, OutputValidity.OutputValid,
                    DisplayUnits.None, LedColourType.LedBlack)
            {
                m_adaptor = adaptor;
                AddLegends(initialLegends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                s_logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                // Input is sent through the control to the original function without modification.
                m_adaptor.m_adaptorControl.Send(e);
            }
        }
        #endregion

        #region Sub-Class DisableableSwitchControl

        protected class DisableableSwitchControl : AssignerControl
        {
            protected readonly DisableableSwitch m_adaptor;

            public DisableableSwitchControl(string name, AssignerRegularity regularity, int regular, int index, DisableableSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                // Any ValueEventArgs is forwarded here, with no LED type check like the one in the
                // other adaptors in this folder.
                m_adaptor.ControlDisplayValueChanged(e);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // All four flags are true here, unlike the flag sets used by the other adaptors in
                // this folder.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_adaptorFunction, true, true, true, true);
            }
        }
        #endregion
		#endregion

		#region public and internal methods
		public DisableableSwitch(FunctionId originalFunctionId, string disableableSwitchFunctionName, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.RemoteFunction)
        {
            Assigner assigner = Assigner.TheAssigner;

            // The shared static legend array is handed to the function itself; no copy is made
            // here.
            string[] localInitialLegends = initialLegends;

            // For example, "Sw" yields the control name "SwDisableableSwitchControl".
            string adaptorControlName = disableableSwitchFunctionName + "DisableableSwitchControl";
            m_adaptorControl = new DisableableSwitchControl(adaptorControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            m_adaptorFunction = new DisableableSwitchFunction(disableableSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, localInitialLegends);
            // assign the original function the control
            assigner.AssignById(m_adaptorControl, originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// Builds the FunctionId from its parts and delegates to the constructor above.
        /// </summary>
        public DisableableSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string disableableSwitchFunctionName, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.RemoteFunction)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), 
            disableableSwitchFunctionName, originalFunctionLocation)
		{
		}

        #endregion
        private static readonly SeverityTraceSource s_logger = new SeverityTraceSource("DisableableSwitch");
        private static readonly string[] initialLegends = { "----" };
        private readonly DisableableSwitchControl m_adaptorControl;
        private readonly DisableableSwitchFunction m_adaptorFunction;

        public AssignerFunction DisableableAssignerFunction => m_adaptorFunction;

	    public FunctionId DisableableFunctionId => m_adaptorFunction.Id;

        public void SetAdaptorFunctionDisable(bool disabled)
        {
            // true maps to FunctionDisabled and false to FunctionEnabled.
            m_adaptorFunction.SetEnable(disabled ? FunctionEnableState.FunctionDisabled : FunctionEnableState.FunctionEnabled);
        }

        protected void ControlDisplayValueChanged(ValueEventArgs valueEventArgs)
        {
            m_adaptorFunction.SendToDisplays(valueEventArgs);
        }


    }
}
