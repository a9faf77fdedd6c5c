/*
 * Code-behind for a Border-derived view rather than a UserControl; the constructor only loads its
 * XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    /// <summary>
    /// Interaction logic for StageBoxAttentionView.xaml
    /// </summary>
    public partial class StageBoxAttentionView : Border
    {
        public StageBoxAttentionView()
        {
            InitializeComponent();
        }
    }
}
