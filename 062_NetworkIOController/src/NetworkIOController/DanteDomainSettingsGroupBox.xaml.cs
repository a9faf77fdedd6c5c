/*
 * Code-behind for the domain settings group box: a toggle button opens a context menu of domains
 * to its right. Picking an entry by click, or by touch when touch handling is enabled, passes the
 * entry's string to the DanteDomainsSettingsViewModel set as DataContext. A text box mirrors its
 * text into a password box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace NetworkIOController
{
    public partial class DanteDomainSettingsGroupBox : GroupBox
    {
        public DanteDomainSettingsGroupBox()
        {
            InitializeComponent();
        }

        private void UserPassword_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = e.OriginalSource as TextBox;
            passwordBox.Password = textBox.Text;
        }

        private void DomainButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Flipping Checked here drives DomainButton_OnCheckedChanged, which opens or closes
            // the menu.
            domainButton.Checked = !domainButton.Checked;
        }

        private void DomainButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (domainButton.Checked)
            {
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
            // Resets the toggle when the menu closes some other way, such as a click outside it,
            // so the next click opens it again.
            domainButton.Checked = false;
        }

        private void DomainButtonContextMenu_OnClick(object sender, RoutedEventArgs e)
        {
            SelectDomainFromButton(sender as PriroraButton);
        }

        private void DomainButtonContextMenu_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            SelectDomainFromButton(sender as PriroraButton);
        }

        private void SelectDomainFromButton(PriroraButton button)
        {
            if (button == null)
            {
                return;
            }

            if (!(DataContext is DanteDomainsSettingsViewModel context))
            {
                return;
            }

            // Each menu entry's DataContext is its domain string; a null entry leaves the menu
            // open and selects nothing.
            string domain = (string) button.DataContext;
            if (domain != null)
            {
                context.SelectDomain(domain);
                domainButton.ContextMenu.IsOpen = false;
            }
        }
    }
}
