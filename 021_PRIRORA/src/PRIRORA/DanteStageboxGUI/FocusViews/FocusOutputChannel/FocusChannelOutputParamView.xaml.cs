/*
 * Code-behind for a user control with no logic beyond the constructor, which loads the XAML
 * markup.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusOutputChannel
{
    /// <summary>
    /// Interaction logic for FocusChannelOutputParamView.xaml
    /// </summary>
    public partial class FocusChannelOutputParamView : UserControl
    {
        public FocusChannelOutputParamView()
        {
            InitializeComponent();
        }
    }
}
