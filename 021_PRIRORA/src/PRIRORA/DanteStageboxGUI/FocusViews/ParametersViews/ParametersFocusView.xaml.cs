/*
 * Adjusts the gain of the data-context item on Up and Down key presses, scaling the step by held
 * modifiers. HandleKeyPress picks a step of 1, 3 with Alt, or 0.1 with Ctrl. Alt and Ctrl count
 * when held on the physical keyboard or when the ScreenAltHeld or ScreenCtrlHeld property is set.
 * IncrementGain and DecrementGain then request the adjusted value through RequestSetInServer
 * rather than changing it locally.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class ParametersFocusView
    {
        public ParametersFocusView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets an on-screen control stand in for a held Ctrl key; ScreenAltHeld below does the
        /// same for Alt.
        /// </summary>
        public static readonly DependencyProperty ScreenCtrlHeldProperty =
            DependencyProperty.Register("ScreenCtrlHeld", typeof(bool), typeof(ParametersFocusView), new PropertyMetadata(false));

        public bool ScreenCtrlHeld
        {
            get { return (bool)GetValue(ScreenCtrlHeldProperty); }
            set { SetValue(ScreenCtrlHeldProperty, value); }
        }

        public static readonly DependencyProperty ScreenAltHeldProperty =
            DependencyProperty.Register("ScreenAltHeld", typeof(bool), typeof(ParametersFocusView), new PropertyMetadata(false));

        public bool ScreenAltHeld
        {
            get { return (bool)GetValue(ScreenAltHeldProperty); }
            set { SetValue(ScreenAltHeldProperty, value); }
        }

        public void HandleKeyPress(Key key)
        {
            double modifier = 1;
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) || ScreenAltHeld)
            {
                modifier = 3;
            }

            // Ctrl is checked after Alt, so when both are held the fine step of 0.1 wins over 3.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || ScreenCtrlHeld)
            {
                modifier = 0.1;
            }

            // Only Up and Down act, and every other key is ignored. Example: with gain at 10, Up
            // with Alt held requests 13, and Up with Ctrl held requests 10.1.
            switch (key)
            {
                case Key.Up:
                    {
                        IncrementGain(modifier);
                        break;
                    }
                case Key.Down:
                    {
                        DecrementGain(modifier);
                        break;
                    }
            }
        }

        private void DecrementGain(double amount)
        {
            if (DataContext is IHasGain item)
            {
                // Returns without action when the item has no current gain.
                ISelectableRealValue gain = item.CurrentGain;
                if (gain == null)
                {
                    return;
                }

                var realValueViewModel = gain.RealValueViewModel;
                // The new value is the current value minus the step, and no range limit is applied
                // here before the request is sent.
                realValueViewModel.RequestSetInServer(realValueViewModel.Value.Value - amount);
            }
        }

        private void IncrementGain(double amount)
        {
            if (DataContext is IHasGain item)
            {
                ISelectableRealValue gain = item.CurrentGain;
                if (gain == null)
                {
                    return;
                }

                var realValueViewModel = gain.RealValueViewModel;
                realValueViewModel.RequestSetInServer(realValueViewModel.Value.Value + amount);
            }
        }
    }
}
