/*
 * Handles main-window keyboard input and ends the application when the window closes. The preview
 * key-down and key-up handlers turn Alt combinations into the real key and pass it on. Up and Down
 * go to the parameters view, and Left and Right go to the stage box view together with the tab
 * control. Arrow keys are acted on only on key-down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.DanteStageboxGUI;
using PRIRORA.DanteStageboxGUI.FocusViews;
using PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews;

namespace PRIRORA.Controller
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            // Turns off stylus press-and-hold for this window.
            Stylus.SetIsPressAndHoldEnabled(this, false);
        }


        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Closing this window ends the application, which in turn runs App.OnExit.
            Application.Current.Shutdown();
        }

        private Key GetKey(KeyEventArgs e)
        {
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey. For
            // example, Alt+Left arrives as System, and SystemKey holds Left.
            return (e.Key == Key.System ? e.SystemKey : e.Key);
        }

        public void HandleKeyPress(Key key)
        {
            // The three named views are looked up again on every press. Any of them can be null if
            // it is not currently in mainView's tree.
            var tabctrl = GuiNavigation.FindChild<TabControl>(mainView, "FocusViewTabControlName");

            var stageboxview = GuiNavigation.FindChild<StageBoxFocusView>(mainView, "DetailsView");

            var parameterView = GuiNavigation.FindChild<ParametersFocusView>(mainView, "ParametersFocusViewName");

            var modifierAlt = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
            var modifierCtrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            var modifierShift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            switch (key)
            {
                case Key.Up:
                case Key.Down:
                    {
                        if (parameterView != null)
                            parameterView.HandleKeyPress(key);
                    }
                    break;
                case Key.Left:
                case Key.Right:
                    {
                        // Left and Right act only when both the stage box view and the tab control
                        // are found.
                        if (stageboxview != null && tabctrl != null)
                            stageboxview.CursorNavigation(key, tabctrl);
                    }
                    break;
            }
        }

        private void ProcessKey(Key key)
        {
            HandleKeyPress(key);
        }

        private void MainWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var key = GetKey(e);
            ProcessKey(key);

            // Every key-down is marked handled, including keys that HandleKeyPress ignores, so
            // KeyDown does not reach the elements inside.
            e.Handled = true;
        }

        private void MainWindow_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            var key = GetKey(e);

            // Arrow key-ups return before Handled is set, so they continue on to other elements.
            // Other key-ups pass through ProcessKey, where nothing matches, and are marked
            // handled.
            if ((key == Key.Left) ||
                (key == Key.Right) ||
                (key == Key.Up) ||
                (key == Key.Down))  //don't go through HandleKeyPress on keyup
                return;

            ProcessKey(key);

            e.Handled = true;
        }
    }
}
