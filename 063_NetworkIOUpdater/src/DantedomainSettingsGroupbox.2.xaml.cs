/*
 * Code-behind for a group box that mirrors typed text into a password control and lets the user
 * pick a Dante domain from a context menu. The domain button's Checked state drives the menu:
 * clicking flips it, a checked button opens the menu to its right, and closing the menu clears it.
 * A click on a menu item, or a touch when touch handling is on, passes that item's string
 * DataContext to the view model's JoinAspect and closes the menu.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;


using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace NetworkIOUpdater
{
    public partial class DanteDomainSettingsGroupBox
    {
        public DanteDomainSettingsGroupBox()
        {
            InitializeComponent();
        }

        private void UserPassword_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            // Copies the text of the TextBox that raised the event into the password control.
            password.Password = textBox.Text;
        }

        private void DomainButton_OnClick(object sender, RoutedEventArgs e)
        {
            // This only flips Checked, and DomainButton_OnCheckedChanged opens or closes the menu.
            domainButton.Checked = !domainButton.Checked;
        }

        private void DomainButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (domainButton.Checked)
            {
                // The target and placement are set each time, so the menu always opens to the
                // right of this button.
                domainButton.ContextMenu.PlacementTarget = domainButton;
                domainButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                domainButton.ContextMenu.IsOpen = true;
            }
            else
            {
                domainButton.ContextMenu.IsOpen = false;
            }
        }

        private void DomainButtonContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Clears Checked however the menu is closed, so the next click opens it again.
            domainButton.Checked = false;
        }

        private void DomainButtonContextMenu_OnClick(object sender, RoutedEventArgs e)
        {
            SelectDomain(sender as PriroraButton);
        }

        private void DomainButtonContextMenu_OnTouchUp(object sender, TouchEventArgs e)
        {
            // Touch input is ignored unless ShouldHandleTouchEvents is set, while clicks always
            // reach SelectDomain.
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }
            SelectDomain(sender as PriroraButton);
        }

        private void SelectDomain(PriroraButton button)
        {
            if (button == null)
            {
                return;
            }

            // Does nothing unless the DataContext is a DanteDomainsSettingsViewModel.
            DanteDomainsSettingsViewModel viewModel = this.DataContext as DanteDomainsSettingsViewModel;

            if (viewModel == null)
            {
                return;
            }

            // Each menu button's DataContext holds the domain name, and the cast fails if it is
            // not a string.
            string selectedDomain = (string)button.DataContext;

            if (selectedDomain != null)
            {
                viewModel.JoinAspect(selectedDomain);
                domainButton.ContextMenu.IsOpen = false;
            }
        }
    }
}
