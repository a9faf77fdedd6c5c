/*
 * Code-behind for a hold button. A short press runs the view model's press command, and a long
 * hold opens the context menu on the left. A short press while the menu is open only closes the
 * menu, so dismissing it never also fires the command.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;
    using UIFramework.Assigner;

    /// <summary>
    /// Interaction logic for MultiEnumSelectionHoldButtonView.xaml
    /// </summary>
    [StyleTypedProperty(Property = "ContextMenuStyle", StyleTargetType = typeof(WpfCustomControls.TouchContextMenu))]
    public partial class MultiEnumSelectionHoldButtonView
    {
        public MultiEnumSelectionHoldButtonView()
        {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty MultiEnumSelectionViewModelProperty = DependencyProperty
            .Register("MultiEnumSelectionViewModel", typeof(IHasEnumSelectionViewModels), typeof(MultiEnumSelectionHoldButtonView), new PropertyMetadata(null));

        public IHasEnumSelectionViewModels MultiEnumSelectionViewModel
        {
            get => (IHasEnumSelectionViewModels)GetValue(MultiEnumSelectionViewModelProperty);
            set => SetValue(MultiEnumSelectionViewModelProperty, value);
        }

        private void Button_PressReleased(object sender, RoutedEventArgs e)
        {
            WpfCustomControls.HoldButton holdButton = (WpfCustomControls.HoldButton)sender;
            if (holdButton.ContextMenu.IsOpen)
            {
                holdButton.ContextMenu.IsOpen = false;
                return;
            }
            // Only a LedSwitchAssignerControlViewModel data context has a command to run. Any
            // other data context, or null, makes the press do nothing.
            if (!(holdButton.DataContext is UIFramework.Assigner.LedSwitchAssignerControlViewModel viewModel))
            {
                return;
            }
            viewModel.ActualPressCommand.Execute(null);
        }

        /// <summary>
        /// The sender must be a HoldButton with a context menu; otherwise the cast or the member
        /// access throws.
        /// </summary>
        private void Button_HoldReleased(object sender, RoutedEventArgs e)
        {
            ((WpfCustomControls.HoldButton)sender).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            ((WpfCustomControls.HoldButton)sender).ContextMenu.IsOpen = true;
        }
    }
}
