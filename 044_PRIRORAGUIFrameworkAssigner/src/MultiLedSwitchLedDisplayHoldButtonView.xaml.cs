/*
 * Code-behind for a hold button that only manages its context menu. A long hold opens the menu on
 * the left, and a short press closes it if it is open. Unlike the enum-selection hold button, no
 * command runs on a short press.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;
    using UIFramework.Assigner;

    /// <summary>
    /// Interaction logic for MultiLedSwitchLedDisplayHoldButtonView.xaml
    /// </summary>
    [StyleTypedProperty(Property = "ContextMenuStyle", StyleTargetType = typeof(WpfCustomControls.TouchContextMenu))]
    public partial class MultiLedSwitchLedDisplayHoldButtonView
    {
        public MultiLedSwitchLedDisplayHoldButtonView()
        {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty MultiSwitchLedDisplayViewModelProperty = DependencyProperty
            .Register("MultiSwitchLedDisplayViewModel", typeof(IHasLedSwitchViewModels), typeof(MultiLedSwitchLedDisplayHoldButtonView), new PropertyMetadata(null));

        public IHasLedSwitchViewModels MultiSwitchLedDisplayViewModel
        {
            get => (IHasLedSwitchViewModels)GetValue(MultiSwitchLedDisplayViewModelProperty);
            set => SetValue(MultiSwitchLedDisplayViewModelProperty, value);
        }

        private void Button_PressReleased(object sender, RoutedEventArgs e)
        {
            // The sender is cast without a check, so it must be a HoldButton with a context menu.
            // A short press while the menu is already closed does nothing.
            WpfCustomControls.HoldButton holdButton = (WpfCustomControls.HoldButton)sender;
            if (holdButton.ContextMenu.IsOpen)
            {
                holdButton.ContextMenu.IsOpen = false;
            }
        }

        private void Button_HoldReleased(object sender, RoutedEventArgs e)
        {
            ((WpfCustomControls.HoldButton)sender).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            ((WpfCustomControls.HoldButton)sender).ContextMenu.IsOpen = true;
        }
    }
}
