/*
 * Turns on-screen button clicks into keyboard input and keeps on-screen Alt and Ctrl toggle
 * states. Each button carries a Key in its Tag. Clicking it first updates the toggles when that
 * key is LeftAlt or LeftCtrl. It then injects a PreviewKeyDown event for the key through the input
 * manager, so the key is routed like a real key press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.UIFramework;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class ParametersView
    {
        public ParametersView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The Tag must hold a boxed Key value, and the cast below relies on the clicked
            // element being a Button with such a tag.
            var button = e.OriginalSource as Button;

// ReSharper disable once PossibleNullReferenceException
            Key key = (Key)button.Tag;

            // Alt and Ctrl are kept mutually exclusive: turning one on switches the other off.
            // Example: with Ctrl on, pressing Alt leaves Alt on and Ctrl off, and pressing Alt
            // again turns both off.
            if (button.Tag.Equals(Key.LeftAlt))
            {
                ScreenAltState = !ScreenAltState;
                if (ScreenCtrlState && ScreenAltState)
                {
                    ScreenCtrlState = false;
                }
            }

            if (button.Tag.Equals(Key.LeftCtrl))
            {
                ScreenCtrlState = !ScreenCtrlState;
                if (ScreenCtrlState && ScreenAltState)
                {
                    ScreenAltState = false;
                }
            }

            // Input is injected only when the keyboard has an active presentation source; the Alt
            // and Ctrl buttons also send their own key after toggling.
            if (Keyboard.PrimaryDevice.ActiveSource != null)
            {
                KeyEventArgs keyEvent = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, key)
                                            {
                                                RoutedEvent = Keyboard.PreviewKeyDownEvent
                                            };
                InputManager.Current.ProcessInput(keyEvent);
            }
        }

        public static readonly DependencyProperty ScreenCtrlStateProperty =
            DependencyProperty.Register("ScreenCtrlState", typeof(bool), typeof(ParametersView), new PropertyMetadata(false));

        public bool ScreenCtrlState
        {
            get { return (bool)GetValue(ScreenCtrlStateProperty); }
            set { SetValue(ScreenCtrlStateProperty, value); }
        }

        public static readonly DependencyProperty ScreenAltStateProperty =
            DependencyProperty.Register("ScreenAltState", typeof(bool), typeof(ParametersView), new PropertyMetadata(false));

        public bool ScreenAltState
        {
            get { return (bool)GetValue(ScreenAltStateProperty); }
            set { SetValue(ScreenAltStateProperty, value); }
        }

        /// <summary>
        /// Defaults to false and is registered under the wrapper's name so XAML bindings resolve
        /// it.
        /// </summary>
        public static readonly DependencyProperty ChannelSwitchesEnabledProperty =
            DependencyProperty.Register("ChannelSwitchesEnabled", typeof(bool), typeof(ParametersView), new PropertyMetadata(false));

        public bool ChannelSwitchesEnabled
        {
            get { return (bool)GetValue(ChannelSwitchesEnabledProperty); }
            set { SetValue(ChannelSwitchesEnabledProperty, value); }
        }
    }
}
