/*
 * Lets the user pick an operating level from a button's context menu. A click toggles the menu,
 * placed to the left of the button. Choosing an item by click or by touch-up unboxes the item's
 * int DataContext and passes it to RequestSetValue on the Value of the view's IOperatingLevel
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestUtils;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    /// <summary>
    /// Interaction logic for SetupOperatingLevelView.xaml
    /// </summary>
    public partial class SetupOperatingLevelView : UserControl
    {
        public SetupOperatingLevelView()
        {
            InitializeComponent();
        }

        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                button.ContextMenu.Placement = PlacementMode.Left;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = !button.ContextMenu.IsOpen;
            }
        }

        private IOperatingLevel OperatingLevelViewModel => DataContext as IOperatingLevel;
        private void OperatingLevelMenuItem_OnTouchUp(object sender, InputEventArgs e)
        {
            // Touch-up is ignored unless ProcessUtil.ShouldHandleTouchEvents is set, leaving the
            // Click handler to apply the level.
            if (!ProcessUtil.ShouldHandleTouchEvents) return;
            var item = sender as MenuItem;
            if (item?.Parent is ContextMenu menu) menu.IsOpen = false;
            SetOperatingLevelFromItem(item);
        }

        private void OperatingLevelMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            SetOperatingLevelFromItem(sender as MenuItem);
        }

        private void SetOperatingLevelFromItem(MenuItem item)
        {
            // The item's DataContext must be a boxed int, or the cast throws; a null item does
            // nothing.
            if (item != null) SetOperatingLevel((int) item.DataContext);
        }

        private void SetOperatingLevel(int level)
        {
            // If the DataContext is not an IOperatingLevel, the chosen level is dropped without
            // error.
            OperatingLevelViewModel?.Value.RequestSetValue(level);
        }
    }
}
