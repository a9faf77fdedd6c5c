/*
 * Builds one summary channel view from its XAML, with no further code.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.NetworkViews
{
    public partial class StageBoxSummaryChannelView : UserControl
    {
        public StageBoxSummaryChannelView()
        {
            InitializeComponent();
        }
    }
}
