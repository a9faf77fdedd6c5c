using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    /// <summary>
    /// Interaction logic for StageBoxFocusAesOutputsView.xaml
    /// </summary>
    public partial class StageBoxFocusAesOutputsView : UserControl
    {
        /// <summary>
        /// Code-behind for the output pair list, filtering and touch handling.
        /// </summary>
        public StageBoxFocusAesOutputsView()
        {
            InitializeComponent();
        }

        #region EventHandlers

        /// <summary>
        /// Touch events are ignored unless touch handling is enabled.
        /// Also invalidate the Selected Item + Index props to stop the whole listbox graying out
        /// (which happens when you select the previously selected item)
        /// </summary>
        private void OutputsViewListBox_OnInputUp(object sender, InputEventArgs e)
        {
            // Touch input is dropped when touch handling is off, so no invalidation happens.
            if (e is TouchEventArgs && !ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            if (sender is PriroraListBox ctl)
            {
                ctl.InvalidateProperty(Selector.SelectedItemProperty);
                ctl.InvalidateProperty(Selector.SelectedIndexProperty);
            }
        }

        /// <summary>
        /// Shows only enabled pairs; other item types are passed through with the default
        /// acceptance.
        /// </summary>
        private void AesOutputPairs_OnFilter(object sender, FilterEventArgs e)
        {
            if (!(e.Item is IChannelPairVm vm))
            {
                return;
            }

            e.Accepted = vm.Enabled;
        }

        /// <summary>
        /// Left empty; kept so the XAML hookup resolves.
        /// </summary>
        private void OutputsViewListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #endregion
    }
}
