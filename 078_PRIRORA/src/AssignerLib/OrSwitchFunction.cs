using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A CombineSwitchesFunction that lights when any of its input switches are lit.
    /// </summary>
    public class OrSwitchFunction : CombineSwitchesFunction
    {
        /// <summary>
        /// Indicates how an OrSwitchFunction will handle a SwitchValueEventArgs input.
        /// </summary>
        public enum SwitchInputBehaviour
        {
            /// <summary>
            /// OR function will send all incoming SwitchValueEventArgs to its first input function only.
            /// </summary>
            InputToFirstFunction,
            /// <summary>
            /// OR function will send all incoming SwitchValueEventArgs to all its input functions.
            /// </summary>
            InputToAllFunctions
        }

        /// <summary>
        /// Always InputToFirstFunction, because no constructor shown sets it.
        /// </summary>
        readonly SwitchInputBehaviour m_inputBehaviour = SwitchInputBehaviour.InputToFirstFunction;

        protected override void ControlDisplayed()
        {
            // don't bother until we've initialised our list of component switches.
            if (m_initComplete)
            {
                // Starts false and is set by the first matching switch, so an empty list displays
                // Off.
                bool allSwitchesLit = false;
                for (int index = 0; index < m_switchControls.Length; ++index)
                {
                    bool switchLit = false;

                    var switchControl = m_switchControls[index];
                    if (switchControl.PrepareData != null && switchControl.PrepareData.OutputValid == OutputValidity.Required && switchControl.DisplayData != null)
                    {
                        // are we not looking for designated off-states?
                        bool isLit = switchControl.DisplayData.LedStatus != LedStatus.Off;
                        // With desired states, an entry of false makes that switch light the OR
                        // when it is off.
                        switchLit = m_desiredStates == null ? isLit : isLit == m_desiredStates[index];
                    }
                    // if this switch control doesn't produce output then we can't send our desired state.
                    if (switchLit)
                    {
                        allSwitchesLit = true;
                        break;
                    }
                }
                SendToDisplays(allSwitchesLit ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        protected override bool CombinedInputValid()
        {
            // OR function only requires input in one of its functions so find one which is fully valid.
            bool inputSwitchesValid;
            // Input validity follows the switches that will actually receive input.
            switch (m_inputBehaviour)
            {
                case SwitchInputBehaviour.InputToFirstFunction:
                    {
                        inputSwitchesValid = false;
                        // With no components, input is reported as optional rather than indexing
                        // into an empty array.
                        if (m_switchControls.Length > 0)
                        {
                            var s = m_switchControls[0];
                            inputSwitchesValid = s.PrepareData != null && s.PrepareData.InputValid == InputValidity.Required;
                        }
                    }
                    break;
                default:
                    inputSwitchesValid = base.CombinedInputValid();
                    break;
            }

            return inputSwitchesValid;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            var sea = e as SwitchValueEventArgs;
            if (sea != null)
            {
                switch (m_inputBehaviour)
                {
                    // Only the first component receives the event; the other components only
                    // contribute to the LED.
                    case SwitchInputBehaviour.InputToFirstFunction:
                        // The guard skips sending when there are no components.
                        if (m_switchControls.Length > 0)


                            m_switchControls[0].SendValueToFunction(sea);

                        break;
                    case SwitchInputBehaviour.InputToAllFunctions:
                        foreach (var obj in m_switchControls)
                            obj.SendValueToFunction(sea);
                        break;
                }
                return;
            }
            // else
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
        }
    }
}
