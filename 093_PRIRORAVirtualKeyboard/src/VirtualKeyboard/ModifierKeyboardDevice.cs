using System.Windows.Input;

namespace VirtualKeyboard
{
    /// <summary>
    /// Keyboard device whose modifier keys are the ones set on it rather than the physical ones,
    /// so that SendKeys can raise key events carrying Shift, Control or Alt.
    /// </summary>
    internal class ModifierKeyboardDevice : KeyboardDevice
    {
        private static ModifierKeyboardDevice s_device;

        private ModifierKeyboardDevice(InputManager inputManager) : base(inputManager)
        {
        }

        /// <summary>
        /// The one device, made on first use.
        /// </summary>
        internal static ModifierKeyboardDevice Instance => s_device ?? (s_device = new ModifierKeyboardDevice(InputManager.Current));

        public new ModifierKeys Modifiers { get; set; }

        /// <summary>
        /// The base Modifiers and key states read the modifier keys through this method.
        /// </summary>
        protected override KeyStates GetKeyStatesFromSystem(Key key)
        {
            ModifierKeys modifier;
            switch (key)
            {
                case Key.LeftShift:
                case Key.RightShift:
                    modifier = ModifierKeys.Shift;
                    break;
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    modifier = ModifierKeys.Control;
                    break;
                case Key.LeftAlt:
                case Key.RightAlt:
                    modifier = ModifierKeys.Alt;
                    break;
                case Key.LWin:
                case Key.RWin:
                    modifier = ModifierKeys.Windows;
                    break;
                default:
                    return KeyStates.None;
            }
            return (Modifiers & modifier) != 0 ? KeyStates.Down : KeyStates.None;
        }
    }
}
