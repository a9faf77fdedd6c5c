using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for LoadWarningView.xaml
    /// </summary>
    public partial class LoadWarningView
    {
        /// <summary>
        /// No code-behind logic; the view is defined in XAML.
        /// </summary>
        public LoadWarningView()
        {
            InitializeComponent();
        }
    }
}
