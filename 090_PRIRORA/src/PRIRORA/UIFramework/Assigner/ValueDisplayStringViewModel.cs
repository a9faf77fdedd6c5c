using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A text the user may edit: the function's text is shown in <see cref="InputText"/>, and
    /// <see cref="SubmitInput"/> sends the edited text back to the function.
    /// </summary>
    public class ValueDisplayStringViewModel : AssignerControlViewModel
    {
        private string inputText = string.Empty;

        public string InputText
        {
            get { return inputText; }
            set
            {
                if (value == inputText) return;
                inputText = value;
                InputTextChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(InputText));
            }
        }

        public event EventHandler InputTextChanged;

        public void SubmitInput()
        {
            EventAssignerControl?.Send(new TextValueEventArgs(InputText));
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is TextValueEventArgs text) InputText = text.TxtValue;
        }
    }
}
