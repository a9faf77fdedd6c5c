/*
 * Code-behind for a control that applies bulk ownership actions to channels. A button's routed
 * event toggles that button's context menu, placed to its left. Clicking or touching a menu item
 * reads the item's CommandParameter as a SolutionAttribute and presses the matching command on the
 * data context's ownership object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.WpfCustomControls;
using PRIRORA.TempestDante.IODevice.ViewModels;
using DanteStageboxGUI;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup {
    /// <summary>
    /// View for taking, owning and releasing channel ownership.
    /// </summary>
    public partial class OwnershipView : UserControl {
        public OwnershipView() {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler for opening context menu on hold release.
        /// </summary>
        /// <param name="sender">object clicked</param>
        /// <param name="e">event arguments</param>
        void OpenContextMenuEventHandler(object sender, RoutedEventArgs e) {
            // Only the button that raised the routed event counts, and a button without a context
            // menu is ignored.
            if (!(e.OriginalSource is Button button) || button.ContextMenu == null)
                return;

            button.ContextMenu.Placement = PlacementMode.Left;
            button.ContextMenu.PlacementTarget = button;
            // Toggling lets a second trigger close a menu that is already open.
            button.ContextMenu.IsOpen = !button.ContextMenu.IsOpen;
        }

        void SelectSolution(object sender) {
            if (!(sender is MenuItem menuItem))
                return;

            // Both casts are soft, so a data context without channel ownership ignores the
            // selection.
            var ownershipViewModel = (DataContext as IOwnable)?.Ownership as IHasOwnershipChannels;

            if (ownershipViewModel == null)
                return;

            // The cast is hard, so a CommandParameter that is missing or is not a
            // SolutionAttribute throws.
            switch ((SolutionAttribute)menuItem.CommandParameter) {
                case SolutionAttribute.OwnAll:
                    ownershipViewModel.OwnAllUnownedChannels.SendPress();
                    break;
                case SolutionAttribute.TakeAll:
                    ownershipViewModel.OwnOrTakeAllChannels.SendPress();
                    break;
                case SolutionAttribute.ReleaseAll:
                    ownershipViewModel.ReleaseAllOwnedChannels.SendPress();
                    break;
                default:
                    throw new ArgumentException("Unhandled OwnershipChannelsOperation enum entry.");
            }
        }

        void OwnershipChannelsMenuItemClickEventHandler(object sender, RoutedEventArgs e) {
            SelectSolution(sender);
        }

        void OwnershipChannelsMenuItemTouchUpEventHandler(object sender, TouchEventArgs e) {
            SelectSolution(sender);
            // Only the touch path closes the parent menu itself, after the command is pressed.
            if ((sender as MenuItem)?.Parent is ContextMenu contextMenu)
                contextMenu.IsOpen = false;
        }
    }
}
