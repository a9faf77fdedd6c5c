using AssignerGroups;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AssignerGroups
{
    /// <summary>
    /// A class to convert the LED state (switched on or off) into a value for use in a function&apos;s
    /// condition norm.
    /// </summary>

    class LedConverter : AssignerControl
    {
        /// <summary>
        /// Null until the first state arrives, so that first state always triggers a swap or a
        /// switch-off, even when it is off.
        /// </summary>
        private bool? ledOn;
        private readonly FunctionGroupSwapper functionGroupSwapper;
        private readonly LedDrivenGroupSwapper owner;
        private PrepareEventArgs prepareArgs;

        public LedConverter(string name, AssignerRegularity regularity, int regular, int index,
            LedDrivenGroupSwapper owner) :
                base(name, regularity, regular, index)
        {
            // create the function group swapper
            functionGroupSwapper = new FunctionGroupSwapper();
            this.owner = owner;
        }

        /// <summary>
        /// True only while the LED is known to be on; this is what the owner checks before swapping
        /// the container back.
        /// </summary>
        public bool IsLedOn => ledOn == true;

        public FunctionGroupSwapper FunctionGroupSwapper => functionGroupSwapper;

        public override void Display(ValueEventArgs e)
        {
            // The LED state is used only after a Prepare has reported valid output; before any
            // Prepare, or while the output is invalid, Display is ignored.
            if (prepareArgs != null && prepareArgs.OutputValid == OutputValidity.OutputValid)
            {
                if (e is LedValueEventArgs led_args)
                    SetLedState(led_args.LedStatus == LedStatus.On);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // Keep the latest prepare details, so that the LED state is only acted on while the output is valid
            prepareArgs = e;

            // one that we are interested in has failed, so reset
            if (prepareArgs.OutputValid != OutputValidity.OutputValid)
            {
                // Invalid output is treated as LED off, which sends the switch-off through the
                // owner.
                SetLedState(false);
            }
        }

        private void SetLedState(bool isOn)
        {
            // we act only if the LED state has changed
            if (ledOn == null || ledOn != isOn)
            {
                ledOn = isOn;
                if (isOn)
                {
                    FunctionGroupSwapper.Swap();
                }
                else
                {
                    HandleSwitchOff();
                }
            }
        }

        private void HandleSwitchOff()
        {
            // The radio control can now swap back to the lower level group, as can we
            owner.HandleLedSwitchOff();
        }

    }
}
