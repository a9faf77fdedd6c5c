using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// CombineSwitchesFunction is a base-class that combines multiple switch-providing functions (specified by id in the constructor) 
    /// using the derived ControlDisplayed() method.
    /// </summary>
    public abstract class CombineSwitchesFunction : AssignerFunction
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="legends">Will be converted to legends for the function.</param>
        /// <param name="functionIdsToCombine">Array of function ids whose switches will be combined.</param>
        /// <param name="outputAlwaysValid">Provides for situations where our output will be required even if there input function is not lit.
        /// Allows connection to acts like a Not function or a multiple-valued enum.</param>
        /// <param name="desiredStates">An array of bool that can be passed to cause our and ouput to be true if a particular switch has gone on or off.</param>
        protected CombineSwitchesFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, NetworkFunctionId[] functionIdsToCombine, bool outputAlwaysValid, LedColourType baseColour = LedColourType.Green,
            bool[] desiredStates = null)
            :
            base(name, regularity, regular, index, DisplayAs.Switch, PRIRORA.NetworkTypes.LedValueEventArgs.Off, 
                InputValidity.Optional, outputAlwaysValid ? OutputValidity.Required : OutputValidity.Optional, DisplayUnits.On_Off, baseColour, true /* allowLabelSync */)
        {
            // A desiredStates array of the wrong length is asserted on and then ignored, which
            // leaves plain lit/unlit logic.
            if (desiredStates != null)
            {
                if (desiredStates.Length == functionIdsToCombine.Length)
                {
                    m_desiredStates = desiredStates;
                }
                else
                {
                    PriroraAssert.Assert(false, "CombinedSwitchesFunction " + name + " given invalid desiredStates");    
                }
            }
            m_outputAlwaysValid = outputAlwaysValid;

            AddLegends(legends);

            // Assignments happen inside the base constructor path, but callbacks do nothing until
            // m_initComplete is set by DoInitialUpdate.
            var count = functionIdsToCombine.Count();
            m_switchControls = new HelperControl[count];
            for (int i = 0; i < count; ++i)
            {
                var id = functionIdsToCombine[i];
                m_switchControls[i] = new HelperControl(id, this);
                // Each helper control is assigned to its target function at that function's own
                // location, always on the Panel control side.
                Assigner.TheAssigner.AssignById(m_switchControls[i].Id, AssignerControlLocation.Panel, (FunctionId)id, id.Location);
            }
        }


        protected readonly bool[] m_desiredStates;
        /// <summary>
        /// False until a derived class calls DoInitialUpdate. Until then ControlPrepared and
        /// ControlDisplayed are no-ops.
        /// </summary>
        protected bool m_initComplete = false;

        protected readonly HelperControl[] m_switchControls;

        protected readonly bool m_outputAlwaysValid;

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CombineSwitchesFunction");

        protected abstract void ControlDisplayed();

        /// <summary>
        /// Must be called once, at the end of the derived constructor, after any fields the derived
        /// ControlDisplayed reads have been set.
        /// </summary>
        protected void DoInitialUpdate()
        {
            m_initComplete = true;
            ControlPrepared();
            ControlDisplayed();
        }

        protected virtual bool CombinedInputValid()
        {
            // All() returns true on an empty list, so a function with no components reports
            // required input.
            return m_switchControls.All(control => control.PrepareData != null && control.PrepareData.InputValid == InputValidity.Required);
        }
     
        protected void ControlPrepared()
        {
            // don't bother until we've initialised our list of component switches.
            if (m_initComplete)
            {
                // By the time we are here, each of our input controls have been prepared so we can be sure
                // that the data stored is valid.
                bool inputSwitchesValid = CombinedInputValid();
                // Also true when the list is empty.
                bool allOutputSwitchesValid = m_switchControls.All(control => control.PrepareData != null && control.PrepareData.OutputValid == OutputValidity.Required);

                SetInputValidity(inputSwitchesValid ? InputValidity.Required : InputValidity.Optional, true);
                // With m_outputAlwaysValid, output stays required even when components cannot
                // provide it, so the function can behave like a NOT or an enum value.
                SetOutputValidity(m_outputAlwaysValid || allOutputSwitchesValid ? OutputValidity.Required : OutputValidity.Optional, true);

                // When some component has lost valid output, the display is recomputed so the LED
                // does not keep a stale combination.
                if (!allOutputSwitchesValid)
                    ControlDisplayed();
            }
        }

        /// <summary>
        /// Helper control that sends data to the provided function.
        /// </summary>
        protected class HelperControl : AssignerControl
        {
            public PrepareEventArgs PrepareData { get; private set; }
            public LedValueEventArgs DisplayData { get; private set; }
            readonly CombineSwitchesFunction m_outer;

            /// <summary>
            /// The control name embeds the parent's full id and the target name, so it is unique
            /// for each parent and target pair.
            /// </summary>
            public HelperControl(FunctionId functionId, CombineSwitchesFunction parentFunction)
                : base(
                    new ControlId(
                        parentFunction.Id.Name + parentFunction.Id.Regularity + parentFunction.Id.Regular + "." + parentFunction.Id.Index + "." + functionId.Name + ".LogicalOperatorHelperControl",
                        functionId.Regularity, functionId.Regular, functionId.Index))
            {
                m_outer = parentFunction;
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Cached before notifying the parent, because the parent reads the cached data
                // from all helpers.
                PrepareData = e;
                m_outer.ControlPrepared();
            }

            public override void Display(ValueEventArgs e)
            {
                // A non-LED value overwrites the cached state with null, so that switch counts as
                // unlit until its next LED update.
                DisplayData = e as LedValueEventArgs;
                if (DisplayData != null)
                {
                    m_outer.ControlDisplayed();
                }
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "control {0} called with value of type {1}.", Id, DisplayData == null ? "null" : e.GetType().ToString());
                }
            }

            public void SendValueToFunction(SwitchValueEventArgs switchValue)
            {
                Send(switchValue);
            }
        }
    }
}
