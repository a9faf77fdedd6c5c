/*
 * Supports a list of AES input pairs. A collection-view filter hides any IChannelPairVm whose
 * Enabled is false. A release handler re-evaluates the PriroraListBox's SelectedItem and
 * SelectedIndex so that picking the same item again still works. ChannelSwitchesEnabled is a
 * dependency property, false by default, that XAML can bind to.
 */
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
    /// Interaction logic for StageBoxFocusAesInputsView.xaml
    /// </summary>
    public partial class StageBoxFocusAesInputsView : UserControl
    {
        public StageBoxFocusAesInputsView()
        {
            InitializeComponent();
        }

        #region DependencyProperties
        public static readonly DependencyProperty
            ChannelSwitchesEnabledProperty = DependencyProperty.Register(nameof(ChannelSwitchesEnabled), typeof(bool), typeof(StageBoxFocusAesInputsView), new PropertyMetadata(false));

        public bool ChannelSwitchesEnabled
        {
            get => (bool)GetValue(ChannelSwitchesEnabledProperty);
            set => SetValue(ChannelSwitchesEnabledProperty, value);
        }
        #endregion DependencyProperties


        #region EventHandlers
        /// <summary>
        /// Touch events are ignored unless touch handling is enabled.
        /// Also invalidate the Selected Item + Index props to stop the whole listbox graying out
        /// (which happens when you select the previously selected item)
        /// </summary>
        private void InputsViewListBox_OnInputUp(object sender, InputEventArgs e)
        {
            // Only TouchEventArgs are checked against the process-wide flag, so mouse and stylus
            // releases always go on to the list handling.
            if (e is TouchEventArgs && !ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            if (sender is PriroraListBox ctl)
            {
                // InvalidateProperty makes WPF recompute the value from its current sources, such
                // as a binding, instead of keeping the stale local state.
                ctl.InvalidateProperty(Selector.SelectedItemProperty);
                ctl.InvalidateProperty(Selector.SelectedIndexProperty);
            }
        }

        private void AesInputPairs_OnFilter(object sender, FilterEventArgs e)
        {
            // Items of any other type leave Accepted at its default of true, so they stay visible.
            if (!(e.Item is IChannelPairVm vm))
            {
                return;
            }

            // For example, a pair with Enabled false is hidden, and one with Enabled true is
            // shown.
            e.Accepted = vm.Enabled;
        }


        private void InputsViewListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion

    }
}
