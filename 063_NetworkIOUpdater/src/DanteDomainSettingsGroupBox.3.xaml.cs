/*
 * Lets the user pick a domain from a context menu on a toggle button and mirrors typed text into a
 * password control. A click flips the button's Checked state. The CheckedChanged handler then
 * opens or closes the menu, and closing the menu clears Checked again. Picking a domain from the
 * menu hands that domain string to SortLine on the CommandSet data context.
 */
namespace NetworkIOUpdater
{
    #region using

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using PRIRORA.WpfCustomControls;

    #endregion

    /// <summary>
    /// Group box for choosing a domain and entering its password.
    /// </summary>
    public partial class TreeNodeCollection : GroupBox
    {
        public TreeNodeCollection()
        {
            InitializeComponent();
        }

        private void UserPassword_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Reads the text box where the change started and copies its text into
            // UserPassword.Password on every change.
            TextBox textBox = e.OriginalSource as TextBox;
            UserPassword.Password = textBox.Text;
        }

        private void DomainButton_OnClick(object sender, RoutedEventArgs e)
        {
            // This only flips Checked; DomainButton_OnCheckedChanged does the actual opening or
            // closing of the menu.
            DomainButton.Checked = !DomainButton.Checked;
        }

        private void DomainButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (DomainButton.Checked)
            {
                // Anchors the menu to the button so it opens on the button's right side.
                DomainButton.ContextMenu.PlacementTarget = DomainButton;
                DomainButton.ContextMenu.Placement = PlacementMode.Right;
                DomainButton.ContextMenu.IsOpen = true;
                return;
            }

            DomainButton.ContextMenu.IsOpen = false;
        }

        private void DomainButtonContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Clears the toggle however the menu closed, so the next click opens it again instead
            // of just unchecking.
            DomainButton.Checked = false;
        }

        private void DomainButtonContextMenu_OnClick(object sender, RoutedEventArgs e)
        {
            SelectDomain(sender as PriroraButton);
        }

        private void DomainButtonContextMenu_OnTouchUp(object sender, TouchEventArgs e)
        {
            // Touch releases are ignored unless ShouldHandleTouchEvents is set, which leaves
            // selection to the click handler.
            if (!PRIRORA.TempestUtils.ProcessUtil.ShouldHandleTouchEvents)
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

            CommandSet commandSet = DataContext as CommandSet;
            // Without a CommandSet as DataContext, selecting a domain does nothing.
            if (commandSet == null)
            {
                return;
            }

            string domain = (string)button.DataContext;
            // If the button's bound domain is null, SortLine is not called and the menu stays
            // open.
            if (domain != null)
            {
                commandSet.SortLine(domain);
                DomainButton.ContextMenu.IsOpen = false;
            }
        }
    }
}
