/*
 * Holds the name and the enabled and checked state of a screen-page menu item for binding. Enabled
 * starts true and Checked false; both raise PropertyChanged only when the value actually changes,
 * while subclasses set Name without a notice.
 */
namespace PRIRORA.UIFramework
{
    public abstract class ScreenPageMenuItemViewModel : ViewModel
    {
        private bool m_enabled;
        private bool m_checked;
        private string m_name;

        protected ScreenPageMenuItemViewModel()
        {
            m_enabled = true;
        }

        public string Name
        {
            get => m_name;
            protected set => m_name = value;
        }

        public bool Enabled
        {
            get => m_enabled;
            set
            {
                if (value != m_enabled)
                {
                    m_enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        public bool Checked
        {
            get => m_checked;
            set
            {
                if (value != m_checked)
                {
                    m_checked = value;
                    OnPropertyChanged("Checked");
                }
            }
        }
    }
}
