/*
 * Code-behind for a user control whose only code is the constructor call that loads its XAML
 * markup.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusOutputChannel
{
    /// <summary>
    /// Interaction logic for FocusChannelPairOutputParamView.xaml
    /// </summary>
    public partial class FocusChannelPairOutputParamView : UserControl
    {
        public FocusChannelPairOutputParamView()
        {
            InitializeComponent();
        }
    }
}
