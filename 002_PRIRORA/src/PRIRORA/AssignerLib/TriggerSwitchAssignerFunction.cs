/*
 * Turns switch press and release events into an LED state and a one-shot action. Input records
 * whether the button is held, refreshes the LED from the pressed or released status, and on press
 * only calls the derived TriggerInput. Either status can be null, in which case that state sends
 * no LED value. Changing a status, or a change of input validity to the invalid value, re-sends
 * the LED at once.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public abstract class TriggerSwitchAssignerFunction : DisableableAssignerFunction
    {
        private LedStatus? pressedLedStatus;
        private LedStatus? releasedLedStatus;

        /// <summary>
        /// Holds the last switch event seen; reset to released when input goes invalid.
        /// </summary>
        private bool sentButtonPressSwitchIsPressed = false;

        protected TriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            LedStatus? pressedLedStatus = LedStatus.On, LedStatus? releasedLedStatus = LedStatus.Off,
            LedStatus? initialLedStatus = null)
            : this(new FunctionId(name, regularity, regular, index), pressedLedStatus, releasedLedStatus,
                initialLedStatus)
        {
        }

        /// <summary>
        /// The initial display value is the initial status if given, else the released status, else
        /// null; e.g. initial null and released Off shows Off at start.
        /// </summary>
        protected TriggerSwitchAssignerFunction(FunctionId functionId, LedStatus? pressedLedStatus = LedStatus.On,
                LedStatus? releasedLedStatus = LedStatus.Off, LedStatus? initialLedStatus = null,
                LedColourType baseColour = LedColourType.NotSet)
            : base(functionId, DisplayAs.DisplayAsSwitch,
                initialLedStatus != null
                    ? initialLedStatus.Value.ToLedValueEventArgs()
                    : releasedLedStatus != null ? releasedLedStatus.Value.ToLedValueEventArgs() : null,
                baseColour: baseColour)
        {
            this.pressedLedStatus = pressedLedStatus;
            this.releasedLedStatus = releasedLedStatus;
        }

        private void UpdateLed()
        {
            // Null for the current state leaves the displays unchanged rather than sending a
            // value.
            var ledStatus = sentButtonPressSwitchIsPressed ? pressedLedStatus : releasedLedStatus;
            if (ledStatus != null)
            {
                SendToDisplays(ledStatus.Value.ToLedValueEventArgs());
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs switchPrepareData;

            // Events that are not switch events, and switch values other than Press and Release,
            // are ignored.
            if ((switchPrepareData = e as SwitchValueEventArgs) != null)
            {
                switch (switchPrepareData.SwitchValue)
                {
                    case SwitchEventType.Press:
                        sentButtonPressSwitchIsPressed = true;
                        // The LED is updated before TriggerInput, so the action runs with the
                        // pressed status already sent.
                        UpdateLed();
                        TriggerInput();
                        break;
                    case SwitchEventType.Release:
                        sentButtonPressSwitchIsPressed = false;
                        UpdateLed();
                        break;
                }
            }
        }

        /// <summary>
        ///     Change the LED status we display when the button is pressed.
        /// </summary>
        public void SetPressedLedStatus(LedStatus pressedLedStatus)
        {
            this.pressedLedStatus = pressedLedStatus;
            UpdateLed();
        }

        /// <summary>
        ///     Change the LED status we display when the button is not pressed.
        /// </summary>
        public void SetReleasedLedStatus(LedStatus releasedLedStatus)
        {
            this.releasedLedStatus = releasedLedStatus;
            UpdateLed();
        }

        protected override void OnInputValidityChanged(InputValidity newInputValidity)
        {
            if (newInputValidity == InputValidity.InputInvalid)
            {
                // You can't know then button is pressed if you are invalid, so switch off
                sentButtonPressSwitchIsPressed = false;
                UpdateLed();
            }
        }

        protected abstract void TriggerInput();
    }
}
