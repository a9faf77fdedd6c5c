/*
 * Code-behind for a settings group box that mirrors typed text into a password box and drives a
 * domains context menu from a toggle button. Clicking the button flips its Checked state, and the
 * checked-changed handler opens or closes the menu to match. Closing the menu clears the toggle.
 * Choosing a menu item, by click or by touch, passes that item's domain name to ExitDevice on the
 * FormTable view model and closes the menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace NetworkIOUpdater
{
    /// <summary>
    /// Interaction logic for DanteDomainSettingsGroupBox.xaml
    /// </summary>
    public partial class MemoryToken
    {

        #region Constructors
        public MemoryToken()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        private void UserPassword_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox userPassordTextBox = e.OriginalSource as TextBox;
            // Runs on every text change, so the password box always holds the same string as the
            // visible text box.
            _passwordBox.Password = userPassordTextBox.Text;
        }


        private void DomainButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicking only flips Checked; opening or closing the menu is left to
            // DomainButton_OnCheckedChanged.
            _domainsButton.Checked = !_domainsButton.Checked;
        }

        private void DomainButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (_domainsButton.Checked)
            {
                // Target and placement are set each time before opening, so the menu always
                // appears to the right of the domains button.
                _domainsButton.ContextMenu.PlacementTarget = _domainsButton;
                _domainsButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                _domainsButton.ContextMenu.IsOpen = true;
            }
            else
            {
                _domainsButton.ContextMenu.IsOpen = false;
            }
        }

        private void DomainButtonContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Runs however the menu was closed, so the toggle never stays checked while the menu
            // is shut.
            _domainsButton.Checked = false;
        }

        private void DomainButtonContextMenu_OnClick(object sender, RoutedEventArgs e)
        {
            ClearServer(sender as PriroraButton);
        }

        private void DomainButtonContextMenu_OnTouchUp(object sender, TouchEventArgs e)
        {
            // A touch release acts only when ProcessUtil.ShouldHandleTouchEvents is true;
            // otherwise only the click handler calls ClearServer.
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                ClearServer(sender as PriroraButton);
            }
        }

        private void ClearServer(PriroraButton pressedButton)
        {

            if (pressedButton == null)
            {
                return;
            }

            var viewModel = DataContext as FormTable;
            if (viewModel == null)
            {
                return;
            }

            // Each menu item button carries its domain name as its DataContext. A null name leaves
            // both the view model and the menu unchanged.
            string domainName = (string)pressedButton.DataContext;

            if (domainName != null)
            {
                viewModel.ExitDevice(domainName);
                _domainsButton.ContextMenu.IsOpen = false;
            }
        }
        #endregion
    } // DanteDomainSettingsGroupBox class
} // NetworkIOUpdater namespace
