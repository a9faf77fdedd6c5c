/*
 * Loads the header view's XAML layout in its constructor and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    /// <summary>
    /// Interaction logic for StageBoxFocusHeaderView.xaml
    /// </summary>
    public partial class StageBoxFocusHeaderView : UserControl
    {
        public StageBoxFocusHeaderView()
        {
            InitializeComponent();
        }
    }
}
