/*
 * Code-behind for a settings group box whose DataContext is expected to be a FileToken. The domain
 * button acts as a toggle. When checked it opens its context menu to its right, and when unchecked
 * it closes the menu. Closing the menu by any route unchecks the button. Clicking or touching a
 * menu entry sends that entry's string through FileToken.ToggleBuilder, then closes the menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace NetworkIOController
{
    /// <summary>
    /// An interaction logic for DanteDomainSettingGroupBox class instance
    /// </summary>
    public partial class ProjectSet : GroupBox
    {
        #region Constructors: public

        /// <summary>
        /// Initializes new instance of the ProjectSet class.
        /// </summary>
        public ProjectSet()
        {
            InitializeComponent();
        }

        #endregion //Constructors

        #region Methods: private

        private void UserPassword_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;

            // Keeps PasswordAsterix holding the same text as the password text box.
            PasswordAsterix.Password = textBox.Text;
        }

        private void DomainButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A click flips Checked rather than opening the menu itself.
            DomainButton.Checked = !DomainButton.Checked;
        }

        private void DomainButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (DomainButton.Checked)
            {
                // The placement target is set on every open so the menu appears beside this
                // button.
                DomainButton.ContextMenu.PlacementTarget = DomainButton;
                DomainButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                DomainButton.ContextMenu.IsOpen = true;
            }
            else
            {
                DomainButton.ContextMenu.IsOpen = false;
            }
        }

        private void DomainButtonContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Clearing Checked on close keeps the toggle in step when the menu closes after a
            // selection or a click elsewhere.
            DomainButton.Checked = false;
        }

        private void DomainButtonContextMenu_OnClick(object sender, RoutedEventArgs e)
        {
            SelectDomain(sender as PriroraButton);
        }

        private void DomainButtonContextMenu_OnTouchUp(object sender, TouchEventArgs e)
        {
            // Touch selection happens only when the process handles touch events; otherwise this
            // returns and the click handler does the selecting.
            if (ProcessUtil.ShouldHandleTouchEvents == false) return;

            SelectDomain(sender as PriroraButton);
        }

        /// <summary>
        /// Each guard returns without closing the menu: for no button, a DataContext that is not a
        /// FileToken, or a null domain.
        /// </summary>
        private void SelectDomain(PriroraButton button)
        {
            if (button == null) return;

            var fileToken = DataContext as FileToken;

            if (fileToken == null) return;

            // A non-null DataContext that is not a string makes this cast throw.
            var domain = (string)button.DataContext;

            if (domain == null) return;

            fileToken.ToggleBuilder(domain);

            DomainButton.ContextMenu.IsOpen = false;
        }

        #endregion //Methods
    }
}
