/*
 * Code-behind for a view that derives from SelectionContentControl instead of UserControl; its
 * constructor only loads the XAML markup.
 */
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusOutputChannel
{
    /// <summary>
    /// Interaction logic for FocusOutputChannelView.xaml.cs
    /// </summary>
    public partial class FocusOutputChannelView : SelectionContentControl
    {
        public FocusOutputChannelView()
        {
            InitializeComponent();
        }
    }
}
