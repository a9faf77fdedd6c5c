using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A string function: <see cref="StringDisplay"/> shows its value and <see cref="Send"/> sets it.
    /// </summary>
    public class StringAssignerControlViewModel : AssignerControlViewModel
    {
        private string stringDisplay = string.Empty;

        public string StringDisplay
        {
            get { return stringDisplay; }
            private set
            {
                if (value == stringDisplay) return;
                stringDisplay = value;
                StringDisplayChanged?.Invoke(this, new TextValueEventArgs(value));
                OnPropertyChanged(nameof(StringDisplay));
            }
        }

        public event EventHandler<TextValueEventArgs> StringDisplayChanged;

        public void Send(string value)
        {
            EventAssignerControl?.Send(new TextValueEventArgs(value));
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is TextValueEventArgs text) StringDisplay = text.TxtValue;
        }
    }
}
