/*
 * Translates between special characters and the key plus modifier that produces them. One static
 * table serves both directions. A character lookup returns the key press to simulate, and a
 * reverse scan turns a key press back into the text to insert. Instance is a shared object, but
 * every lookup reads the same static table.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace PRIRORA.VirtualKeyboard
{
    public class KeyboardLayout
    {
        public static readonly KeyboardLayout Instance = new KeyboardLayout();

        /// <summary>
        /// Only space, punctuation and the shifted digit symbols are listed, so letters, plain
        /// digits and any other character have no entry.
        /// </summary>
        private static readonly Dictionary<char, KeyPressInfo> Dictionary = new Dictionary<char, KeyPressInfo>()
        {
            {' ', new KeyPressInfo(Key.Space)},
            {',', new KeyPressInfo(Key.OemComma)},
            {'<', new KeyPressInfo(Key.OemComma, ModifierKeys.Shift)},
            {'.', new KeyPressInfo(Key.OemPeriod)},
            {'>', new KeyPressInfo(Key.OemPeriod, ModifierKeys.Shift)},
            {'/', new KeyPressInfo(Key.Oem2)},
            {'?', new KeyPressInfo(Key.Oem2, ModifierKeys.Shift)},
            {'-', new KeyPressInfo(Key.OemMinus)},
            {'_', new KeyPressInfo(Key.OemMinus, ModifierKeys.Shift)},
            {'=', new KeyPressInfo(Key.OemPlus)},
            {'+', new KeyPressInfo(Key.OemPlus, ModifierKeys.Shift)},
            {'[', new KeyPressInfo(Key.Oem4)},
            {'{', new KeyPressInfo(Key.Oem4, ModifierKeys.Shift)},
            {']', new KeyPressInfo(Key.Oem6)},
            {'}', new KeyPressInfo(Key.Oem6, ModifierKeys.Shift)},
            {'\\', new KeyPressInfo(Key.Oem5)},
            {'|', new KeyPressInfo(Key.Oem5, ModifierKeys.Shift)},
            {';', new KeyPressInfo(Key.Oem1)},
            {':', new KeyPressInfo(Key.Oem1, ModifierKeys.Shift)},
            {'`', new KeyPressInfo(Key.Oem3)},
            {'~', new KeyPressInfo(Key.Oem3, ModifierKeys.Shift)},
            {'\'', new KeyPressInfo(Key.Oem7)},
            {'"', new KeyPressInfo(Key.Oem7, ModifierKeys.Shift)},
            {'!', new KeyPressInfo(Key.D1, ModifierKeys.Shift)},
            {'@', new KeyPressInfo(Key.D2, ModifierKeys.Shift)},
            {'#', new KeyPressInfo(Key.D3, ModifierKeys.Shift)},
            {'$', new KeyPressInfo(Key.D4, ModifierKeys.Shift)},
            {'%', new KeyPressInfo(Key.D5, ModifierKeys.Shift)},
            {'^', new KeyPressInfo(Key.D6, ModifierKeys.Shift)},
            {'&', new KeyPressInfo(Key.D7, ModifierKeys.Shift)},
            {'*', new KeyPressInfo(Key.D8, ModifierKeys.Shift)},
            {'(', new KeyPressInfo(Key.D9, ModifierKeys.Shift)},
            {')', new KeyPressInfo(Key.D0, ModifierKeys.Shift)}
        };

        /// <summary>
        /// Given a character, this function will return a KeyPressInfo structure containing the information
        /// required to press the key for a special character.
        /// </summary>
        public KeyPressInfo GetKeyGestureForChar(char index)
        {
            // This stays null when the character is not in the table, so callers get null for a
            // letter such as 'a' or for a plain digit.
            KeyPressInfo value = null;

            Dictionary.TryGetValue(index, out value);
            return value;
        }

        /// <summary>
        /// Given a KeyGesture, this function will return the string that can be appended to a text box to produce output.
        /// </summary>
        public string GetInputForGesture(KeyPressInfo gesture)
        {
            // The linear scan must match both key and modifiers, so Key.Oem2 with no modifier
            // gives "/" while Key.Oem2 with Shift gives "?". The gesture is dereferenced here, so
            // it must not be null.
            foreach (KeyValuePair<char, KeyPressInfo> pair in Dictionary)
            {
                if (pair.Value.Key == gesture.Key && pair.Value.Modifiers == gesture.Modifiers)
                    return pair.Key.ToString();
            }

            // No pair matched, for example Key.D1 without Shift, so an empty string is returned
            // and nothing gets appended.
            return "";
        }
    }
}
