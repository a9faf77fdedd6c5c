/*
 * Immutable pairing of a key with its modifier keys, which SendKeys passes to the keyboard layout
 * to look up a gesture's text.
 */
using System.Windows.Input;

namespace PRIRORA.VirtualKeyboard
{
    public class KeyPressInfo
    {
        public KeyPressInfo(Key key)
        {
            Key = key;
            Modifiers = ModifierKeys.None;
        }

        public KeyPressInfo(Key key, ModifierKeys modifierKeys)
        {
            Key = key;
            Modifiers = modifierKeys;
        }

        private Key key;
        public Key Key
        {
            get => key;
            private set => key = value;
        }

        private ModifierKeys modifiers;
        public ModifierKeys Modifiers
        {
            get => modifiers;
            private set => modifiers = value;
        }

        public override string ToString()
        {
            var text = Key.ToString();
            // For example, Key.A with Control and Shift prints "Control, Shift + A", because the
            // flags enum lists combined values separated by commas.
            if (Modifiers != ModifierKeys.None)
            {
                text = Modifiers + " + " + text;
            }
            return text;
        }
    }
}
