/*
 * Code-behind for the focused outputs view; it gives the focus view ChannelOutputsView's content
 * as a ListBox, or null when the content isn't one.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    public partial class StageBoxFocusOutputsView : IHasScrollingContent
    {
        public StageBoxFocusOutputsView()
        {            
            InitializeComponent();
        }

        public ListBox GetListBox
        {
            get { return ChannelOutputsView.Content as ListBox; }
        }
    }
}
