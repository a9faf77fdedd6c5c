using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Base class of objects whose properties change while they are shown: subclasses call
    /// <see cref="OnPropertyChanged"/> when a property takes a new value, and bindings listening on
    /// <see cref="PropertyChanged"/> read it again.
    /// </summary>
    public abstract class DynamicPropertyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the named property (the calling property when
        /// no name is given).
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
