/*
 * Lights one LED output when any contributing switch is valid, displayed and in its wanted state.
 * m_firstToggle chooses whether incoming presses go only to the first source or to all of them.
 * The same choice decides whether input validity depends on the first source alone or on every
 * source.
 */
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Logical or of a number of switches; the output will be illuminated if any of its inputs are illuminated.
    /// </summary> 
    public class OrSwitchFunction : CombineSwitchesFunction
    {
        #region Constructors and Destructors
        /// <summary>
        /// Selects where Input forwards presses and which sources decide input validity.
        /// </summary>
        public enum SwitchInputBehaviour
        {
            InputToFirstFunction = 0,
            InputToAllFunctions = 1
        }
        #endregion

        #region Protected Members and Methods

        // determine whether any switch is on
        protected override void ControlDisplayed()
        {
            if (m_initComplete)
            {
                // Starts off, so with no matching contributing switch the output stays off.
                bool outputOn = false;

                for (int i = 0; i < m_switchControls.Length; i++)
                {
                    if (SwitchContributesToCombinedState(i))
                    {
                        bool isOn = false;

                        var control = m_switchControls[i];
                        // Missing data or invalid output leaves isOn false, so that switch cannot
                        // light the output.
                        if ((control.PrepareData != null) && (control.PrepareData.OutputValid == OutputValidity.Valid) && (control.DisplayData != null))
                        {
                            bool controlDisplayValue = control.DisplayData.LedStatus != LedStatus.Dark;
                            // With desired states, a dark LED whose wanted state is false counts
                            // as on and lights the output.
                            isOn = m_desiredStates == null ? controlDisplayValue : controlDisplayValue == m_desiredStates[i]; 
                        }

                        // The first matching switch settles the result, so the loop stops there.
                        if (isOn)
                        {
                            outputOn = true;
                            break;
                        } 
                    }
                }

                SendToDisplays(outputOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        protected override bool CombinedInputValid()
        {
            bool result;
            // Only index 0 is checked; an empty array gives invalid, unlike the base check, whose
            // All returns true when empty.
            if (m_firstToggle == SwitchInputBehaviour.InputToFirstFunction)
            {
                result = false;
                if (m_switchControls.Length != 0)
                {
                    var control = m_switchControls[0];
                    result = (control.PrepareData != null) && (control.PrepareData.InputValid == InputValidity.Valid);
                }
            }
            else
                result = base.CombinedInputValid();

            return result;
        }
        #endregion

        #region Private Members

        private readonly SwitchInputBehaviour m_firstToggle;
        #endregion

        #region Internal Members and Methods

        // send argument to control managers
        internal protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValueEventArgs)
            {
                // A value outside the two enum members matches no case, so the press is dropped.
                switch (m_firstToggle)
                {
                    case SwitchInputBehaviour.InputToFirstFunction:
                        // Guards the empty case before indexing the first helper.
                        if (m_switchControls.Length != 0)
                            m_switchControls[0].SendValueToFunction(switchValueEventArgs);
                        break;
                    case SwitchInputBehaviour.InputToAllFunctions:
                        foreach (var control in m_switchControls)
                            control.SendValueToFunction(switchValueEventArgs);
                        break;
                }
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
        }
        #endregion
    }
}
