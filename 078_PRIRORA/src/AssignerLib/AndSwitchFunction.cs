using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A CombineSwitchesFunction that lights when all it's input switches are lit.
    /// </summary>
    public class AndSwitchFunction : CombineSwitchesFunction
    {
        /// <summary>
        /// When true, a Press is forwarded as ChangeToLatched so every input latches; otherwise the
        /// event is passed on unchanged.
        /// </summary>
        private readonly bool m_weAreTheFirstFunction = false;

        protected override void ControlDisplayed()
        {
            // don't bother until we've initialised our list of component switches.
            if (m_initComplete)
            {
                // Starts true and is cleared by the first switch that fails, so an empty list of
                // switches displays On.
                bool allSwitchesLit = true;
                for (int index = 0; index < m_switchControls.Length; ++index)
                {
                    bool switchLit = false;

                    var switchControl = m_switchControls[index];
                    // A switch counts as unlit unless it has required output and an LED state;
                    // missing data never lights the AND.
                    if (switchControl.PrepareData != null && switchControl.PrepareData.OutputValid == OutputValidity.Required && switchControl.DisplayData != null)
                    {
                        // are we not looking for designated off-states?
                        bool isLit = switchControl.DisplayData.LedStatus != LedStatus.Off;
                        // With desired states, an entry of false means that switch satisfies the
                        // AND when it is off.
                        switchLit = m_desiredStates == null ? isLit : isLit == m_desiredStates[index];
                    }
                    // if this switch control doesn't produce output then we can't send our desired state.
                    if (!switchLit)
                    {
                        allSwitchesLit = false;
                        break;
                    }
                }
                SendToDisplays(allSwitchesLit ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            var sea = e as SwitchValueEventArgs;
            if (sea != null)
            {
                // The same event object is sent to every component switch.
                foreach (var obj in m_switchControls)
                    obj.SendValueToFunction(m_weAreTheFirstFunction && sea.SwitchValue == SwitchEventType.Press
                            ? new SwitchValueEventArgs(SwitchEventType.ChangeToLatched, sea.SurfaceId )
                            : sea);

                return;
            }
            // else
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
        }
    }
}
