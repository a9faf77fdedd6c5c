/*
 * A ContentControl whose only code loads its XAML layout.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.NetworkViews
{
    public partial class StageBoxSummaryView : ContentControl
    {
        public StageBoxSummaryView()
        {
            InitializeComponent();
        }
    }
}
