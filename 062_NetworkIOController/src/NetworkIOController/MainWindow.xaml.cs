/*
 * Routes keyboard input to views found in the window's visual tree. The preview key-down handler
 * swaps a System key for its SystemKey and dispatches it through HandleKeyPress. Up and Down go to
 * the parameters view, while Left and Right go to the stagebox view together with the tab control.
 * Closing this window shuts down the whole application.
 */
using System.Windows.Input;
using Key = System.Windows.Input.Key;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using System.Windows.Threading;
using PRIRORA.DanteStageboxGUI;
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.DanteStageboxGUI.FocusViews;
using PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews;
using MouseButtonEventHandler = System.Windows.Input.MouseButtonEventHandler;

namespace NetworkIOController
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Turns off the stylus press-and-hold gesture for this window.
            Stylus.SetIsPressAndHoldEnabled(this, false);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Ends the application when this window closes, not just this window.
            Application.Current.Shutdown();
        }
        //
        // Neded to fix a bug that appears when using NumPad when we use NumLock + Down key, as 
        // *** WIN OS INTERPRETS THIS AS ALT+DOWN KEY COMBIANTION **
        //
        private Key GetEffectiveKey(KeyEventArgs e) =>
            e.Key == Key.System ? e.SystemKey : e.Key;
        public void HandleKeyPress(Key key)
        {
            // The views are looked up by name on every key press. Any lookup can return null, so
            // the dispatch below checks before calling into a view.
            TabControl detectedTabControl = GuiNavigation.FindChild<TabControl>(this.mainView, "FocusViewTabControlName");
            StageBoxFocusView detectedvalueView = GuiNavigation.FindChild<StageBoxFocusView>(this.mainView, "DetailsView");
            ParametersFocusView parameterView = GuiNavigation.FindChild<ParametersFocusView>(this.mainView, "ParametersFocusViewName");

            bool altKeyDown = (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt));
            bool ctrlKeyDown = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            bool shiftKeyDown = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));

            switch (key)
            {

                case Key.Up:
                case Key.Down:
                        parameterView?.HandleKeyPress(key);
                    break;

                case Key.Left:
                case Key.Right:
                    // Left and Right need both the details view and the tab control; if either is
                    // missing, the key is ignored.
                    if (detectedvalueView != null && detectedTabControl != null)
                        detectedvalueView.CursorNavigation(key, detectedTabControl);
                    break;

                default:
                    break;
            }
        }

        private void HandleKey(Key key) =>
            HandleKeyPress(key);
        private void MainWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = GetEffectiveKey(e);
            HandleKey(key);
            // Every key-down is marked handled, so controls inside the window never receive the
            // bubbling KeyDown event for any key.
            e.Handled = true;
        }

        private void MainWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            var key = GetEffectiveKey(e);
            switch (key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    // Arrow key-ups return without dispatching or marking the event handled, so
                    // arrows act only on key-down.
                    return;
                default:
                    break;
            }

            // Non-arrow keys fall to the default case in HandleKeyPress, so this only marks them
            // handled.
            HandleKey(key);
            e.Handled = true;
        }
    }
}
