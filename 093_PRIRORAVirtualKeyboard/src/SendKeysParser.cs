using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Turns a key's text into the key presses that type it: "{Name}" is the key of that name
    /// (for example {Back} or {Enter}), any other character the key of the keyboard layout, digit
    /// or letter (Shift for capitals) that gives it. Other characters give no key press.
    /// </summary>
    public static class SendKeysParser
    {
        public static IList<KeyPressInfo> Parse(string text)
        {
            var keys = new List<KeyPressInfo>();
            for (int i = 0; i < text.Length; i++)
            {
                Key key;
                int close = text[i] == '{' ? text.IndexOf('}', i + 1) : -1;
                if (close > i + 1 && Enum.TryParse(text.Substring(i + 1, close - i - 1), true, out key))
                {
                    keys.Add(new KeyPressInfo(key));
                    i = close;
                    continue;
                }

                char c = text[i];
                char upper = char.ToUpperInvariant(c);
                KeyPressInfo special = KeyboardLayout.Instance.GetKeyGestureForChar(c);
                if (special != null)
                    keys.Add(special);
                else if (c >= '0' && c <= '9')
                    keys.Add(new KeyPressInfo(Key.D0 + (c - '0')));
                else if (upper >= 'A' && upper <= 'Z')
                    keys.Add(new KeyPressInfo(Key.A + (upper - 'A'), c == upper ? ModifierKeys.Shift : ModifierKeys.None));
            }
            return keys;
        }
    }
}
