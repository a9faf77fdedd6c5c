/*
 * Keeps the inputs list box and the IChannelsVm in its DataContext in step. When the list is
 * shown, or its items change while it is shown, SelectChannel asks the view model for a selection
 * if none exists and then scrolls the selected item into view. Hiding the list sends the view
 * model a separate call instead.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    public partial class StageBoxFocusChannelInputsView : UserControl
    {
        public StageBoxFocusChannelInputsView()
        {
            // The Items view is cast to INotifyCollectionChanged so that adding, removing or
            // resetting items also triggers the selection check.
            InitializeComponent();
            ((INotifyCollectionChanged)InputsViewListBox.Items).CollectionChanged += OnCollectionChanged;
        }
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Changes made while the list is hidden are skipped, because showing it runs
            // SelectChannel anyway.
            if (InputsViewListBox.IsVisible)
            {
                SelectChannel();
            }
        }

        private void InputsViewListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (InputsViewListBox.IsVisible)
            {
                InputsViewListBox.ScrollIntoView(InputsViewListBox.SelectedItem);
            }
        }

        private void InputsViewListBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The hide call differs from the one in SelectChannel only by passing true as the
            // last argument.
            if (InputsViewListBox.IsVisible == false)
            {
                ((IChannelsVm)InputsViewListBox.DataContext)?.SetSelectedChannel(true,false,true);
            }
            else
            {
                SelectChannel();
            }
        }
        private void SelectChannel()
        {
            // SelectedIndex is -1 when nothing is selected, as in an empty or refilled list, and
            // only then is the view model asked to choose a channel.
            if (InputsViewListBox.SelectedIndex == -1)
            {
                ((IChannelsVm)InputsViewListBox.DataContext)?.SetSelectedChannel(true,false,false);
            }
            if (InputsViewListBox.IsVisible)
            {
                InputsViewListBox.ScrollIntoView(InputsViewListBox.SelectedItem);
            }
        }
    }
}
