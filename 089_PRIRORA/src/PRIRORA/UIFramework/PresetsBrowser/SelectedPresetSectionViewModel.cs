using System.Windows.Input;
using PRIRORA.NetworkTypes;


namespace PRIRORA.UIFramework.PresetsBrowser
{
    /// <summary>
    /// A ViewModel for selected(chosen) Preset Section(Desk) in UI
    /// </summary>
    public class SelectedPresetSectionViewModel : ViewModel
    {
        #region Members
        private bool m_selected;
        #endregion


        /// <summary>
        /// Default CTOR
        /// </summary>
        /// <param name="section"></param>
        /// <param name="cmd"></param>
        public SelectedPresetSectionViewModel(PresetUISection section, ICommand cmd)
        {
            Section = section;
            // The display name is read once here and does not follow later changes to the section.
            SectionName = section.FullDisplayName();

            SelectSectionCommand = cmd;
        }

        #region Public Properties

        /// <summary>
        /// Bindable command to select this Section(Desk)
        /// </summary>
        public ICommand SelectSectionCommand { get; set; }

        /// <summary>
        /// Bindable property to get the Section(Desk)
        /// </summary>
        public PresetUISection Section { get; private set; }

        /// <summary>
        /// Bindable property to get the full display name of the Section(Desk)
        /// </summary>
        public string SectionName { get; private set; }

        /// <summary>
        /// Bindable property telling whether the Section(Desk) is selected
        /// </summary>
        public bool Selected
        {
            get { return m_selected; }
            set
            {
                // Raises PropertyChanged only on a real change, so setting the same value again
                // does not notify bindings.
                if (m_selected != value)
                {
                    m_selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }
        #endregion
    }
}
