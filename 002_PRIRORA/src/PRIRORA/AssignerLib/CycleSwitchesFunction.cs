using System.Diagnostics;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Controls a number of switches. When switched on, first switch is caused to flash. When switched off, a flashing switch is steadied and the next
    /// switch is caused to flash. When switched off again, there is no flashing switch and any steady switches are switched off. When there are no switches
    /// left, cycling starts again from the first switch.
    /// </summary>
    public class CycleSwitchesFunction : CombineSwitchesFunction
    {
        #region Constructors and Destructors

        // constructor
        public CycleSwitchesFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
                                    NetworkFunctionId[] functionIdsToCycle, LedColourType baseColour = LedColourType.Red) :
                base(name, regularity, regular, index, legends, functionIdsToCycle, true, baseColour, null, null)
        {
            // The base constructor has already assigned every helper, so the initial update can
            // run at once.
            DoInitialUpdate();
        }
        #endregion

        #region Protected Members and Methods

        protected override void ControlDisplayed()
        {
            // no readout
        }

        // send argument to central switch manager
        internal protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValueEventArgs)
            {
                // Defaults to the first switch when none is flashing, so the cycle restarts from
                // index 0.
                int flashingIndex = 0;

                // investigate flashing switches to locate the switch that should flash next
                if (switchValueEventArgs.SwitchValue == SwitchEventType.Flash)
                {
                    // switch on output indicator
                    SendToDisplays(LedValueEventArgs.On);

                    // locate the switch following a flashing switch
                    for (int i = 0; i < m_switchControls.Length; i++)
                    {
                        // The last flashing switch found wins; the one after it flashes next. With
                        // 3 switches and switch 2 flashing, index 3 mod 3 wraps to 0.
                        if ((m_switchControls.GetValue(i) is HelperControl helperControl) && (helperControl.PrepareData != null)
                                && (helperControl.PrepareData.OutputValid == OutputValidity.Valid) 
                                && (helperControl.DisplayData != null) && (helperControl.DisplayData.LedStatus == LedStatus.Flash))
                        {
                            flashingIndex = i + 1;
                            flashingIndex %= m_switchControls.Length;
                        }
                    }

                    // switch on relevant switch
                    if (m_switchControls.GetValue(flashingIndex) is HelperControl helperControl2)
                    {
                        // Flash then Flicker are sent to the same switch, in that order, on every
                        // cycling step.
                        helperControl2.SendValueToFunction(new SwitchValueEventArgs(SwitchEventType.Flash, switchValueEventArgs.SurfaceId));
                        helperControl2.SendValueToFunction(new SwitchValueEventArgs(SwitchEventType.Flicker, switchValueEventArgs.SurfaceId));
                    }
                }
                else if (switchValueEventArgs.SwitchValue == SwitchEventType.Flicker)
                    SendToDisplays(LedValueEventArgs.Off);
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType());
        }
        #endregion
    }
}
