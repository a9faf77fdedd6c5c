using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for FileNotesView.xaml
    /// </summary>
    public partial class FileNotesView : UserControl
    {
        /// <summary>
        /// No code-behind logic; the view is defined in XAML.
        /// </summary>
        public FileNotesView()
        {
            InitializeComponent();
        }
    }
}
