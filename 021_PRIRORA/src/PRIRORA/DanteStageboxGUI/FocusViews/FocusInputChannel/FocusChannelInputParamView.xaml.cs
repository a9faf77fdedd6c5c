/*
 * Code-behind for a user control that adds no logic of its own; the constructor only loads the
 * XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusInputChannel
{
    /// <summary>
    /// Interaction logic for FocusChannelInputParamView.xaml
    /// </summary>
    public partial class FocusChannelInputParamView : UserControl
    {
        public FocusChannelInputParamView()
        {
            InitializeComponent();
        }
    }
}
