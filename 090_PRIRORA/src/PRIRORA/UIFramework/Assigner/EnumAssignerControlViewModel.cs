using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// An enum function: <see cref="Value"/> shows its value and <see cref="Send"/> sets it.
    /// </summary>
    public class EnumAssignerControlViewModel<TEnum> : AssignerControlViewModel where TEnum : struct
    {
        private TEnum value;

        public TEnum Value
        {
            get { return value; }
            private set
            {
                if (EqualityComparer<TEnum>.Default.Equals(value, this.value)) return;
                this.value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(Value));
            }
        }

        public event EventHandler ValueChanged;

        public void Send(TEnum newValue)
        {
            EventAssignerControl?.Send(new EnumValueEventArgs<TEnum>(newValue));
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<TEnum> enumArgs) Value = enumArgs.EnumValue;
        }
    }
}
