using System.Windows.Controls;

namespace NetworkIOUpdater
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class RegistryScope : UserControl
    {
        /// <summary>
        /// Settings panel with no logic of its own; only loads its markup.
        /// </summary>
        public RegistryScope()
        {
            this.InitializeComponent();
        }
    }
}
