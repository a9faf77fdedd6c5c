using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ShowFileQuickLoadView.xaml
    /// </summary>
    public partial class ShowFileQuickLoadView
    {
        /// <summary>
        /// No code-behind logic; the view is defined in XAML.
        /// </summary>
        public ShowFileQuickLoadView()
        {
            InitializeComponent();
        }
    }
}
