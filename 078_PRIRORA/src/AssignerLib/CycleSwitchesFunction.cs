/*
 * Cycles a group of switch-providing functions: each press of this switch finds the last lit
 * member and presses the one after it, wrapping round to the first. Its own LED follows the
 * physical switch, lit on Down and cleared on Release, rather than the members' states. For that
 * reason ControlDisplayed is left empty, and output is always Required.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Cycles through a list of other CombineSwitchesFunctions.
    /// </summary>
    public class CycleSwitchesFunction : CombineSwitchesFunction
    {
        // Cycles through the specified switch-providing functions.
        public CycleSwitchesFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            NetworkFunctionId[] functionIdsToCycle,
            LedColourType baseColour = LedColourType.Green)
            : base(name, regularity, regular, index, legends, functionIdsToCycle, true /* Output is always valid.*/, baseColour)
        {
            // Sets the initialised flag and runs ControlPrepared, which sets the validity flags;
            // the ControlDisplayed call it makes does nothing here.
            DoInitialUpdate();
        }


        protected override void ControlDisplayed()
        {
            // Do nothing.
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Index of the member to press; it stays 0 when no member is lit, so the first member
            // is chosen.
            uint currentLitLed = 0;
            var switchEvent = e as SwitchValueEventArgs;
            if (switchEvent != null)
            {
                if (switchEvent.SwitchValue == SwitchEventType.Down)
                {
                    SendToDisplays(LedValueEventArgs.On);
                }
                if (switchEvent.SwitchValue == SwitchEventType.Press)
                {
                    // Find the function after the last lit one and press it.
                    for (uint i = 0; i < m_switchControls.Length; ++i)
                    {
                        var obj = m_switchControls.GetValue(i) as HelperControl;
                        // A member counts only once it has been prepared with Required output and
                        // has sent LED data; all others are treated as unlit.
                        if (obj != null && obj.PrepareData != null
                            && obj.PrepareData.OutputValid == OutputValidity.Required
                            && obj.DisplayData != null)
                        {
                            // The loop keeps the last lit index, so with three members and member
                            // 2 lit, (2 + 1) % 3 gives 0 and the cycle wraps to the first.
                            if (obj.DisplayData.LedStatus == LedStatus.On)
                            {
                                currentLitLed = (i + 1) % (uint)m_switchControls.Length;
                            }
                        }
                    }

                    var litFunction = m_switchControls.GetValue(currentLitLed) as HelperControl;
                    if (litFunction != null)
                    {
                        // A Press followed at once by a Release emulates a full tap on the chosen
                        // member.
                        litFunction.SendValueToFunction(
                                new SwitchValueEventArgs(SwitchEventType.Press, switchEvent.SurfaceId));
                        litFunction.SendValueToFunction(
                                new SwitchValueEventArgs(SwitchEventType.Release, switchEvent.SurfaceId));
                    }
                }
                else if (switchEvent.SwitchValue == SwitchEventType.Release)
                {
                    var litFunction = m_switchControls.GetValue(currentLitLed) as HelperControl;
                    if (litFunction != null)
                    {
                        SendToDisplays(LedValueEventArgs.Off);
                    }
                }
                return;
            }
            // else
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
        }
    }
}
