/*
 * Mirrors the inputs view for the outputs list box, passing (false, true, …) to
 * SetSelectedChannel. Unlike the inputs view, SelectChannel here does not scroll, and selection
 * changes scroll even while the list is hidden.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    public partial class StageBoxFocusChannelOutputsView : UserControl
    {
        public StageBoxFocusChannelOutputsView()
        {
            InitializeComponent();
            ((INotifyCollectionChanged)OutputsViewListBox.Items).CollectionChanged += OnCollectionChanged;
        }
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (OutputsViewListBox.IsVisible)
            {
                SelectChannel();
            }
        }

        private void OutputsViewListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
            // This call is not guarded by IsVisible, so the scroll is requested whenever the
            // selection moves, including while the list is hidden.
            OutputsViewListBox.ScrollIntoView(OutputsViewListBox.SelectedItem);
            
        }
        
        private void OutputsViewListBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding sets the last argument to true, while showing reruns the same empty-selection
            // check that item changes trigger while the list is visible.
            if (OutputsViewListBox.IsVisible == false)
            {
                ((IChannelsVm)OutputsViewListBox.DataContext)?.SetSelectedChannel(false,true,true);
            }
            else
            {
                SelectChannel();
            }
        }
        
        private void SelectChannel()
        {
            if (OutputsViewListBox.SelectedIndex == -1)
            {
                ((IChannelsVm)OutputsViewListBox.DataContext)?.SetSelectedChannel(false,true,false);
            }
          
        }
    }
}
