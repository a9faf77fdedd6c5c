/*
 * Turns switch input into trigger calls and LED output for a trigger-switch function.
 * AssignerAction fires the function's trigger on Press or Tap and hands back the switch value,
 * marking Release as ignored. ConvertToOutput picks the LED status from the stored ungrouped
 * value. The LED setters re-send the current values so a new status shows at once, and invalid
 * input forces a Release.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class TriggerSwitchGenericAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// Kept with its derived type so TriggerInput can be called; the same object is also passed
        /// to the base as the owning function.
        /// </summary>
        readonly TriggerSwitchGenericFunction triggerSwitchGenericFunction;            // Need to notify tapping param

        LedStatus pressedLed;
        LedStatus releasedLed;

        public TriggerSwitchGenericAssignerFunction(FunctionId functionId,
                                                    string[] legends,
                                                    TriggerSwitchGenericFunction genFunc,
                                                    LedStatus pressedLedStatus = LedStatus.FlashingRed,
                                                    LedStatus releasedLedStatus = LedStatus.On)
            : base(functionId, DisplayAs.Trigger, legends, genFunc, DisplayUnits.PureNumber)
        {
            triggerSwitchGenericFunction = genFunc;
            pressedLed = pressedLedStatus;
            releasedLed = releasedLedStatus;
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // A non-switch input returns this default value converted, with ignoreAction set to
            // true.
            var v = default(SwitchEventType);

            if (linkedRawInputVal is SwitchValueEventArgs switchValueEventArgs)
            {
                if (switchValueEventArgs.SwitchValue == SwitchEventType.Press || switchValueEventArgs.SwitchValue == SwitchEventType.Tap)
                    triggerSwitchGenericFunction.TriggerInput();

                v = switchValueEventArgs.SwitchValue;
                // A Release is ignored, so DoUserAction returns false and AssignerInput does not
                // call SetValue; a Press or Tap goes on to be set.
                ignoreAction = v == SwitchEventType.Release;
            }
            else
                ignoreAction = true;

            return v.ToSwitchValueEventArgs();
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            // Only a stored Press shows pressedLed; a Tap, a Release or any non-switch value shows
            // releasedLed.
            return LedValueEventArgs.Create(currentUngroupedVal is SwitchValueEventArgs
                                            && ((SwitchValueEventArgs) currentUngroupedVal).SwitchValue == SwitchEventType.Press
                                                ? pressedLed
                                                : releasedLed);
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue,
                                                    ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            // The raw switch event is passed on to linked functions unchanged.
            return rawInputValue;
        }

        public void SetPressedLedStatus(LedStatus pressedLedStatus)
        {
            pressedLed = pressedLedStatus;
            // Re-sends the current values to the assigner's Update so the new LED status is
            // applied without waiting for a value change.
            GenericFunction.RefreshAssignerFunction();
        }

        public void SetReleasedLedStatus(LedStatus releasedLedStatus)
        {
            releasedLed = releasedLedStatus;
            GenericFunction.RefreshAssignerFunction();
        }

        protected override void OnInputValidityChanged(InputValidity newInputValidity)
        {
            if (newInputValidity == InputValidity.Invalid)
                GenericFunction.SetValue(SwitchValueEventArgs.Release, false, FunctionNewValueOrigin.Unknown);
        }
    }
}
