using System.ComponentModel;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// A boolean value which notifies based MVVM pattern.
    /// </summary>
    public class DanteDevicesHideValueSetting : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _value;

        /// <summary>
        /// Creates an instance of <see cref="DanteDevicesHideValueSetting"/>.
        /// </summary>
        public DanteDevicesHideValueSetting(bool value)
        {
            // The field already starts as false, so passing false raises no PropertyChanged;
            // passing true raises one with no listener yet attached.
            Value = value;
        }

        /// <summary>
        /// Gets or sets the current property value.
        /// </summary>
        public bool Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Setting the current value again is ignored, so listeners only hear real changes.
                if (value == _value)
                    return;

                _value = value;

                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Event handler to notify the value property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName"></param>
        public void RaisePropertyChanged(string propertyName)
        {
            // The check covers the case where no handler is subscribed, so raising the event never
            // throws a null reference.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
