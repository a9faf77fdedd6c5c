/*
 * Holds one bindable string; every assignment to Value raises PropertyChanged, even when the text
 * is unchanged.
 */
namespace PRIRORA.UIFramework
{
    public class StringViewModel : ViewModel
    {
        private string stringValue;

        public StringViewModel()
        {
        }

        public string Value
        {
            get { return stringValue; }
            set
            {
                stringValue = value;
                OnPropertyChanged("Value");
            }
        }
    }
}
