/*
 * Code-behind for a Border-derived view; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    /// <summary>
    /// Interaction logic for StageBoxNameView.xaml
    /// </summary>
    public partial class StageBoxNameView : Border
    {
        public StageBoxNameView()
        {
            InitializeComponent();
        }
    }
}
