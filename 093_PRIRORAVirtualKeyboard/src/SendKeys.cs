/*
 * Simulates typing into a WPF element by raising routed keyboard and text events directly on it.
 * Send with a string parses it into key presses and sends them one by one. Send with a key chooses
 * a keyboard device, using the shared modifier device when modifiers are given, then raises
 * preview and key down, the text input, and preview and key up. SendInput raises only the
 * text-composition events, for when text rather than keystrokes must reach the control.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PRIRORA.VirtualKeyboard
{
    public static class SendKeys
    {
        public static void Send(this UIElement element, string text)
        {
            var keysToSend = SendKeysParser.Parse(text);
            foreach (var kp in keysToSend)
            {
                Send(element, kp.Key, kp.Modifiers);
            }
        }

        public static void Send(this UIElement element, Key key, ModifierKeys modifiers = ModifierKeys.None)
        {
            KeyboardDevice device = InputManager.Current.PrimaryKeyboardDevice;

            if (modifiers != ModifierKeys.None)
            {
                // The modifier device is a shared singleton, so its Modifiers value stays set
                // after this call until the next modified send overwrites it.
                var kd = global::VirtualKeyboard.ModifierKeyboardDevice.Instance;
                kd.Modifiers = modifiers;
                device = kd;
            }
            RaiseKeyEvents(element, key, modifiers, device);
        }

        public static void SendInput(this UIElement element, string text)
        {
            InputManager im = InputManager.Current;
            InputDevice id = im.PrimaryKeyboardDevice; TextComposition comp = new TextComposition(im, element, text);

            // Raise Textcomposition events on the element
            var textComposedArguments = new TextCompositionEventArgs(id, comp)
            {
                RoutedEvent = UIElement.PreviewTextInputEvent
            };
            element.RaiseEvent(textComposedArguments);

            // The same args object is reused, so if a preview handler set Handled, ordinary
            // TextInput handlers are skipped.
            textComposedArguments.RoutedEvent = UIElement.TextInputEvent;
            element.RaiseEvent(textComposedArguments);
        }

        private static void RaiseKeyEvents(UIElement element, Key key, ModifierKeys modifiers, KeyboardDevice device)
        {
            var pre = PresentationSource.FromVisual(element);
            int time = Environment.TickCount;

            var ev = new KeyEventArgs(device, pre, time, key)
            {
                RoutedEvent = Keyboard.PreviewKeyDownEvent
            };

            element.RaiseEvent(ev);

            // Reusing the args carries Handled from the preview stage into the bubbling stage, as
            // with real input.
            ev.RoutedEvent = Keyboard.KeyDownEvent;

            element.RaiseEvent(ev);

            // Text input is raised between key down and key up, the order a physical keystroke
            // produces.
            RaiseTextInput(element, key, modifiers, device);

            ev.RoutedEvent = Keyboard.PreviewKeyUpEvent;

            element.RaiseEvent(ev);

            ev.RoutedEvent = Keyboard.KeyUpEvent;

            element.RaiseEvent(ev);
        }

        private static void RaiseTextInput(UIElement element, Key key, ModifierKeys modifiers, KeyboardDevice device)
        {
            // Control or Alt combinations are shortcuts, so they raise key events but no text.
            if (modifiers.HasFlag(ModifierKeys.Control) || modifiers.HasFlag(ModifierKeys.Alt))
            {
                return;
            }
            var text = KeyboardLayout.Instance.GetInputForGesture(new KeyPressInfo(key, modifiers));
            // If the layout returns an empty string, the text is taken from the key itself.
            if (text == "")
            {
                text = GetKeyText(key);
            }

            // Whitespace-only text other than a single space is dropped, so the navigation keys
            // raise key events only.
            if (string.IsNullOrEmpty(text.Trim()) && text != " ")
            {
                return;
            }

            // For example, Key.A converts to "A". With Shift alone it stays "A", and any other
            // modifier set, including Shift combined with another key, lowercases it to "a".
            text = modifiers == ModifierKeys.Shift ? text.ToUpperInvariant() : text.ToLowerInvariant();
            SendInput(element, text);
        }

        private static string GetKeyText(Key key)
        {
            switch (key)
            {
                case Key.Space:
                    return " ";
                case Key.Return:
                case Key.Escape:
                case Key.Tab:
                case Key.PageUp:
                case Key.PageDown:
                case Key.End:
                case Key.Home:
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                case Key.Insert:
                case Key.Delete:
                case Key.Back:
                    return "";
                default:
                    // KeyConverter returns the key's invariant name, for example "A" for Key.A.
                    return new KeyConverter().ConvertToInvariantString(key);
            }
        }
    }
}
