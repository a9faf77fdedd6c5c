/*
 * Code-behind for a Border-derived view whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    /// <summary>
    /// Interaction logic for StageBoxHealthView.xaml
    /// </summary>
    public partial class StageBoxHealthView : Border
    {
        public StageBoxHealthView()
        {
            InitializeComponent();
        }
    }
}
