using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.DanteStageboxGUI;
using PRIRORA.DanteStageboxGUI.FocusViews;
using PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews;

namespace NetworkIOController
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class PaneLoader
    {
        #region Constructors

        /// <summary>
        /// Constructor for Main Window.
        /// </summary>
        public PaneLoader()
        {
            this.InitializeComponent();
            // Turns off the stylus and touch press-and-hold gesture for this window, so holding a
            // contact does not become a right-click.
            Stylus.SetIsPressAndHoldEnabled(this, false);
        }

        #endregion Constructors

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Closing this window ends the whole application, whatever the shutdown mode and any
            // other open windows.
            Application.Current.Shutdown();
        }

        #region Methods

        /// <summary>
        /// Gets the key that has been pressed.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private Key GetPressedKey(KeyEventArgs e)
        {
            // Alt combinations and F10 arrive as Key.System with the real key in SystemKey, so
            // Alt+arrow still matches the arrow cases in routing.
            if (e.Key == Key.System)
                return e.SystemKey;

            return e.Key;
        }

        /// <summary>
        /// Routes arrow keys to the details view and the parameters view.
        /// </summary>
        /// <param name="currentKey">
        /// The key that was pressed.
        /// </param>
        public void UnregisterDialog(Key currentKey)
        {
            // Each lookup can return null when that view is not in the visual tree, so every case
            // checks before use.
            var tabControl = GuiNavigation.FindChild<TabControl>(this.mainView, "FocusViewTabControlName");
            var focusViewStageBoxView = GuiNavigation.FindChild<StageBoxFocusView>(this.mainView, "DetailsView");
            var focusViewParametersFocusView = GuiNavigation.FindChild<ParametersFocusView>(this.mainView, "ParametersFocusViewName");
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {

            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {

            }

            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {

            }

            switch (currentKey)
            {
                // Left and right need both the details view and the tab control.
                case Key.Left:
                    if (focusViewStageBoxView != null && tabControl != null)
                    {
                        focusViewStageBoxView.CursorNavigation(currentKey, tabControl);
                    }
                    break;

                case Key.Right:
                    if (focusViewStageBoxView != null && tabControl != null)
                    {

                        focusViewStageBoxView.CursorNavigation(currentKey, tabControl);
                    }
                    break;

                case Key.Up:
                    if (focusViewParametersFocusView != null)
                    {
                        focusViewParametersFocusView.HandleKeyPress(currentKey);
                        
                    }
                    break;

                case Key.Down:
                    if (focusViewParametersFocusView != null)
                    {
                        
                        focusViewParametersFocusView.HandleKeyPress(currentKey);
                    }
                    break;
            }
        }

        /// <summary>
        /// Resolves down the method that recieved the keypress and redirects it to the correct
        /// handler/observer for Key.
        /// </summary>
        /// <param name="currentKey">
        /// The key that was pressed.
        /// </param>
        private void ResolveKeyPress(Key currentKey)
        {
                this.UnregisterDialog(currentKey);
        }

        #endregion Methods

        #region MainWindow Handling
        /// <summary>
        /// Recieves Key Down events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = this.GetPressedKey(e);
            this.ResolveKeyPress(key);
            // Every key down is marked handled at the window, so the tunnelling event stops here
            // and child controls never receive KeyDown for any key.
            e.Handled = true;
        }

        /// <summary>
        /// Recieves Key Up events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            var key = this.GetPressedKey(e);

            // Arrow keys were already routed on key down, so key up skips them to avoid acting
            // twice. Other keys are passed on and marked handled, though routing acts only on
            // arrows.
            switch (key)
            {
                case Key.Left:
                    break;

                case Key.Right:
                    break;

                case Key.Up:
                    break;

                case Key.Down:
                    break;

                default:
                    this.ResolveKeyPress(key);
                    e.Handled = true;
                    break;
            }
        }

        #endregion
    }
}
