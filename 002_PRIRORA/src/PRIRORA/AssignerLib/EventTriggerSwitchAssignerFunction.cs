/*
 * Binds a plain callback to a momentary switch: the base class tracks press and release and drives
 * the LED, and each press ends in TriggerInput, which runs the stored action.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class EventTriggerSwitchAssignerFunction : TriggerSwitchAssignerFunction
    {
        private readonly Action triggerAction;

        public EventTriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, Action triggerAction, LedStatus? pressedLedStatus = null,
            LedStatus? releasedLedStatus = null, LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.NotSet)
            : this(new FunctionId(name, regularity, regular, index), legends, triggerAction, pressedLedStatus,
                releasedLedStatus, initialLedStatus, baseColour)
        {
        }

        /// <summary>
        /// Unlike the base class defaults of On and Off, omitted pressed and released statuses stay
        /// null here, so UpdateLed then sends nothing on press or release.
        /// </summary>
        public EventTriggerSwitchAssignerFunction(FunctionId functionId, string[] legends, Action triggerAction,
                LedStatus? pressedLedStatus = null, LedStatus? releasedLedStatus = null,
                LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.NotSet)
            : base(functionId, pressedLedStatus, releasedLedStatus, initialLedStatus, baseColour)
        {
            AddLegends(legends);
            this.triggerAction = triggerAction;
        }

        protected override void TriggerInput()
        {
            // Runs after the LED already shows the pressed status.
            triggerAction();
        }
    }
}
