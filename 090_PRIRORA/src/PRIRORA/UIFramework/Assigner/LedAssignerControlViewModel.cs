using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// An LED the function lights: <see cref="BoolLedState"/> is true while the LED shows lit and
    /// the function's output is valid.
    /// </summary>
    public class LedAssignerControlViewModel : AssignerControlViewModel
    {
        private bool boolLedState;
        private LedStatus ledStatus;

        public bool BoolLedState
        {
            get { return boolLedState; }
            set
            {
                if (value == boolLedState) return;
                boolLedState = value;
                BoolStateChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(BoolLedState));
            }
        }

        public LedStatus LedStatus
        {
            get { return ledStatus; }
            private set
            {
                if (value == ledStatus) return;
                ledStatus = value;
                OnPropertyChanged(nameof(LedStatus));
            }
        }

        public event EventHandler BoolStateChanged;

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            if (e.OutputValid != OutputValidity.OutputValid) BoolLedState = false;
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (!(e is LedValueEventArgs led)) return;
            LedStatus = led.LedStatus;
            BoolLedState = OutputValid == OutputValidity.OutputValid && led.LedStatus != LedStatus.Off && led.LedStatus != LedStatus.NotSet;
        }
    }
}
