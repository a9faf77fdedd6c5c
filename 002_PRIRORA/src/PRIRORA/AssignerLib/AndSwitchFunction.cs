/*
 * Combines several switch functions into one LED output that is lit only when every contributing
 * switch is valid, displayed and in its wanted state. Incoming switch presses are forwarded to
 * every source switch. The base class calls ControlDisplayed when a helper control receives new
 * display data. That method records the combined result in m_outputOn, which Input then reads to
 * decide whether a Flash press is turned into SteadyOn.
 */
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Logical and of a number of switches; the output will be illuminated only when all of its inputs are illuminated.
    /// </summary>
    public class AndSwitchFunction : CombineSwitchesFunction
    {
        #region Private Members

        /// <summary>
        /// When true, every incoming Flash press is forwarded to the sources as SteadyOn.
        /// </summary>
        private readonly bool m_flashAsSteady;
        /// <summary>
        /// When true, a Flash press is forwarded as SteadyOn only while the combined output is off.
        /// </summary>
        private readonly bool m_flashAsSteadyWhenOff;

        /// <summary>
        /// Last combined result computed by ControlDisplayed; Input reads it for the
        /// flash-as-steady-when-off rule.
        /// </summary>
        private bool m_outputOn = false;    // true when output is on

        // determine whether all switches are on
        protected override void ControlDisplayed()
        {
            // Nothing is computed until DoInitialUpdate sets m_initComplete.
            if (m_initComplete)
            {
                bool outputOn = true;

                for (int i = 0; i < m_switchControls.Length; i++)
                {
                    if (SwitchContributesToCombinedState(i))
                    {
                        bool isOn = false;

                        var control = m_switchControls[i];
                        // A switch with no prepare data, invalid output or no display data keeps
                        // isOn false, so it forces the combined output off.
                        if ((control.PrepareData != null) && (control.PrepareData.OutputValid == OutputValidity.Valid) && (control.DisplayData != null))
                        {
                            bool controlDisplayValue = control.DisplayData.LedStatus != LedStatus.Dark;
                            // With desired states, "on" means the LED matches the wanted state;
                            // for example, wanted false with a dark LED gives isOn true.
                            isOn = m_desiredStates == null ? controlDisplayValue : controlDisplayValue == m_desiredStates[i];
                        }

                        if (!isOn)
                        {
                            outputOn = false;
                            break;
                        }
                    }
                }

                SendToDisplays(outputOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
                m_outputOn = outputOn;
            }
        }

        #endregion

        #region Protected Members and Methods

        internal protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValueEventArgs)
            {
                // && binds tighter than ||, so this reads (m_flashAsSteady ||
                // (m_flashAsSteadyWhenOff && !m_outputOn)) && Flash; with only the when-off flag
                // set, a Flash press while the output is on is passed through unchanged.
                SwitchValueEventArgs valueToSend = ((m_flashAsSteady || m_flashAsSteadyWhenOff && !m_outputOn) && switchValueEventArgs.SwitchValue == SwitchEventType.Flash) ?
                    new SwitchValueEventArgs(SwitchEventType.SteadyOn, switchValueEventArgs.SurfaceId)
                    :
                    switchValueEventArgs;

                foreach (var control in m_switchControls)
                    control.SendValueToFunction(valueToSend);
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
        }
        #endregion
    }
}
