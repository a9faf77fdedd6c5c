using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    /// <summary>
    /// Interaction logic for GposView.xaml
    /// </summary>
    public partial class GposView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML layout for the outputs.
        /// </summary>
        public GposView()
        {
            InitializeComponent();
        }
    }
}
