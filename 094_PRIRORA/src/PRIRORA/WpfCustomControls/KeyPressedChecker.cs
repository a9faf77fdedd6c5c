using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Filters the keys that the touch controls must not act on.
    /// </summary>
    public static class KeyPressedChecker
    {
        /// <summary>
        /// Alt+F4 would close the window under the control. With Alt held, WPF reports Key.System
        /// and puts the real key in SystemKey.
        /// </summary>
        public static bool KeyIsInvalid(KeyEventArgs e)
        {
            return e.Key == Key.System && e.SystemKey == Key.F4;
        }
    }
}
