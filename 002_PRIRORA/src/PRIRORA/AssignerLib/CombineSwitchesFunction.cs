/*
 * Base for functions that derive one LED output from several switch functions. The constructor
 * builds one HelperControl per source function id and assigns it to that function. From then on,
 * each helper's Prepare and Display calls route back into ControlPrepared or ControlDisplayed on
 * this parent. ControlPrepared folds all helpers' validity into this function's own input and
 * output validity, and subclasses decide the LED state in ControlDisplayed. Both stay inert until
 * DoInitialUpdate sets m_initComplete, so a subclass has to call it for its output to update.
 */
using System.Linq;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Abstract parent class for functions that take switch inputs and produce a single switch output.
    /// </summary>
    public abstract class CombineSwitchesFunction : AssignerFunction
    {
        #region Constructors and Destructors
        
        /// <summary>
        /// desiredStates and switchContributesToCombinedState are optional per-switch arrays
        /// parallel to functionIdsToCombine. The function starts with its LED off and input
        /// invalid, and its output is valid only when outputAlwaysValid is set.
        /// </summary>
        protected CombineSwitchesFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
                                            NetworkFunctionId[] functionIdsToCombine, bool outputAlwaysValid,
                                            LedColourType baseColour = LedColourType.Red, bool[] desiredStates = null, bool[] switchContributesToCombinedState = null)
            : base(name, regularity, regular, index, DisplayAs.Led, LedValueEventArgs.Off, InputValidity.Invalid, outputAlwaysValid ? OutputValidity.Valid : OutputValidity.Invalid, DisplayUnits.Units, baseColour, true)
        {
            if (desiredStates != null)
            {
                // A length mismatch only asserts and leaves the field null, so the default of LED
                // lit meaning on applies.
                if (desiredStates.Length == functionIdsToCombine.Length)
                    m_desiredStates = desiredStates;
                else
                    PriroraAssert.Assert(false, "CombinedSwitchesFunction " + name + " given invalid desiredStates");
            }

            if (switchContributesToCombinedState != null)
            {
                if (switchContributesToCombinedState.Length == functionIdsToCombine.Length)
                {
                    // With no contributing switch, AND's loop never clears its true result and
                    // OR's never sets its false one, so the output would be stuck.
                    PriroraAssert.Assert(switchContributesToCombinedState.Any(contributes => contributes), "At least one switch must contribute to the combined state");
                    m_switchContributesToCombinedState = switchContributesToCombinedState;
                }
                else
                    PriroraAssert.Assert(false, "CombinedSwitchesFunction " + name + " given invalid switchContributesToCombinedState");
            }

            m_outputAlwaysValid = outputAlwaysValid;

            AddLegends(legends);

            // Count() on an array gives the same value as Length.
            int numFunctionsToCombine = functionIdsToCombine.Count();
            m_switchControls = new HelperControl[numFunctionsToCombine];
            for (int i = 0; i < numFunctionsToCombine; i++)
            {
                NetworkFunctionId currId = functionIdsToCombine[i];
                // The helper's ControlId joins the parent's name, regularity, regular and index
                // with the source name, so helpers of different parents stay distinct.
                m_switchControls[i] = new HelperControl(currId, this);
                
                // Assigning the helper to the source function is what feeds that function's
                // prepare and display data into the helper.
                Assigner.TheAssigner.AssignById(m_switchControls[i].Id, AssignerControlLocation.AssignerDefined, currId, currId.Location);
            }
        }
        #endregion

        #region Internal Private and Protected Constants, Members and Methods

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CombineSwitchesFunction");

        private readonly bool[] m_switchContributesToCombinedState;

        /// <summary>
        /// Indexes line up with functionIdsToCombine, m_desiredStates and
        /// m_switchContributesToCombinedState.
        /// </summary>
        protected readonly HelperControl[] m_switchControls;
        protected readonly bool[] m_desiredStates;
        /// <summary>
        /// False until DoInitialUpdate, so helper callbacks that arrive during construction are
        /// ignored.
        /// </summary>
        protected bool m_initComplete;
        protected readonly bool m_outputAlwaysValid;

        protected abstract void ControlDisplayed();

        protected bool SwitchContributesToCombinedState(int switchIndex)
        {
            // A null array means every switch contributes; for example, {true, false} excludes
            // index 1.
            return m_switchContributesToCombinedState?[switchIndex] ?? true;
        }

        #endregion

        #region Protected Class HelperControl

        // helper class that passes value to parent form when value has changed
        protected class HelperControl : AssignerControl 
        {
            #region Constructors and Destructors
            
            // constructor
            public HelperControl(FunctionId functionId, CombineSwitchesFunction parentFunction)
                : base(new ControlId(parentFunction.Id.Name + parentFunction.Id.Regularity + parentFunction.Id.Regular + "." +
                                        parentFunction.Id.Index + "." + functionId.Name + ".LogicalOperatorHelperControl",
                                        functionId.Regularity, functionId.Regular, functionId.Index))
            {
                m_parentFunction = parentFunction;
            }

            #endregion

            #region Internal Members and Methods

            public PrepareEventArgs PrepareData
            {
                get;
                private set;
            }

            public LedValueEventArgs DisplayData
            {
                get;
                private set;
            }

            // called when control is prepared; pass to parent form
            public override void Prepare(PrepareEventArgs e)
            {
                PrepareData = e;
                m_parentFunction.ControlPrepared();
            }

            // called when control received its value; pass to parent form
            public override void Display(ValueEventArgs e)
            {
                // A non-LED value leaves DisplayData null; subclasses then count that switch as
                // off.
                DisplayData = e as LedValueEventArgs;
                if (DisplayData != null)
                    m_parentFunction.ControlDisplayed();
                else
                    s_trace.TraceEvent(TraceEventType.Error, 0, "control {0} called with value of type {1}.", Id, e is null ? "null" : e.GetType().ToString());
            }

            /// <summary>
            /// Pushes a switch press through this helper's assignment to the source function.
            /// </summary>
            public void SendValueToFunction(SwitchValueEventArgs switchValue)
            {
                Send(switchValue);
            }

            #endregion

            #region Private Members

            private readonly CombineSwitchesFunction m_parentFunction;

            #endregion
        }

        #endregion

        #region Protected Members and Methods

        // method to determine whether all switch values are valid; override to change this
        protected virtual bool CombinedInputValid()
        {
            // Checks every helper, whether it contributes or not; an empty array yields true from
            // All.
            return m_switchControls.All(control => (control.PrepareData != null) && (control.PrepareData.InputValid == InputValidity.Valid));
        }

        // method to update function based on new prepare/argument, so long as all controls have been initialised
        protected void ControlPrepared()
        {
            if (m_initComplete)
            {
                bool inputValid = CombinedInputValid();

                // outputAlwaysValid can override this for the function's own validity, but the raw
                // value still decides the redisplay below.
                bool outputValid = m_switchControls.All(control => (control.PrepareData != null) && (control.PrepareData.OutputValid == OutputValidity.Valid));
 
                SetInputValidity(inputValid ? InputValidity.Valid : InputValidity.Invalid, true);
                SetOutputValidity((m_outputAlwaysValid || outputValid) ? OutputValidity.Valid : OutputValidity.Invalid, true);

                // When some source's output is invalid, the LED is recomputed so that those
                // switches count as off.
                if (!outputValid)
                    ControlDisplayed();
            }
        }

        /// <summary>
        /// The flag must be set first; otherwise both following calls return without doing
        /// anything.
        /// </summary>
        protected void DoInitialUpdate()
        {
            m_initComplete = true;
            ControlPrepared();
            ControlDisplayed();
        }
        #endregion
    }
}
