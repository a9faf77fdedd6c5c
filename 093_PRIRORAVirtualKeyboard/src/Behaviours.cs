using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using System.Windows;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Set of behavours attached properties designed to help with the presentationation and behaviour
    /// of the virtual keyboards.
    /// </summary>
    public static class Behaviours
    {
        /// <summary>
        /// Character set of the keyboard.
        /// </summary>
        public static readonly DependencyProperty CharacterSetProperty =
            DependencyProperty.RegisterAttached("CharacterSet", typeof(CharacterSet), typeof(Behaviours),
                                                new PropertyMetadata(CharacterSet.Common));

        /// <summary>
        /// Sets the char set.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetCharacterSet(DependencyObject element, CharacterSet value)
        {
            // The value is stored on the field element itself, not on the keyboard.
            element.SetValue(CharacterSetProperty, value);
        }

        /// <summary>
        /// Gets the char set.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static CharacterSet GetCharacterSet(DependencyObject element)
        {
            // Elements never given a value return Common.
            return (CharacterSet)element.GetValue(CharacterSetProperty);
        }

        /// <summary>
        /// Paragraph display mode
        /// </summary>
        public static readonly DependencyProperty ParagraphDisplayProperty =
            DependencyProperty.RegisterAttached("ParagraphDisplay",
                typeof(bool), typeof(Behaviours), new UIPropertyMetadata(false));

        /// <summary>
        /// Set whether paragraph mode is supposed to be displayed.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetParagraphDisplay(DependencyObject element, bool value)
        {
            // Stored per element, so each field can choose its own paragraph display.
            element.SetValue(ParagraphDisplayProperty, value);
        }

        /// <summary>
        /// Get whether paragraph mode will be displayed.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static bool GetParagraphDisplay(DependencyObject element)
        {
            // False unless set on this element.
            return (bool)element.GetValue(ParagraphDisplayProperty);
        }

        /// <summary>
        /// Password Mode -- Turn off suggestions and visible text.
        /// </summary>
        public static readonly DependencyProperty PasswordModeProperty =
            DependencyProperty.RegisterAttached("PasswordMode", typeof(bool), typeof(Behaviours));

        /// <summary>
        /// Sets the password mode.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetPasswordMode(DependencyObject element, bool value)
        {
            // Registered without metadata, so an element that was never set reads false.
            element.SetValue(PasswordModeProperty, value);
        }

        /// <summary>
        /// Gets the password mode.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static bool GetPasswordMode(DependencyObject element)
        {
            // The cast cannot fail on an unset element, because a bool property with no metadata
            // defaults to false.
            return (bool)element.GetValue(PasswordModeProperty);
        }

        /// <summary>
        /// Location to display the text box
        /// </summary>
        public static readonly DependencyProperty AlternateDisplayLocationProperty =
            DependencyProperty.RegisterAttached("AlternateDisplayLocation", typeof(object), typeof(Behaviours));

        /// <summary>
        /// Sets the alternate display location.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetAlternateDisplayLocation(DependencyObject element, object value)
        {
            // Typed as object, so any value is accepted without checking.
            element.SetValue(AlternateDisplayLocationProperty, value);
        }

        /// <summary>
        /// Gets the alternate display location.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static object GetAlternateDisplayLocation(DependencyObject element)
        {
            // Null when never set.
            return element.GetValue(AlternateDisplayLocationProperty);
        }

        /// <summary>
        /// Hide keyboard when the element is no longer visible.
        /// </summary>
        public static readonly DependencyProperty HideKeyboardWhenNotVisibleProperty =
            DependencyProperty.RegisterAttached("HideKeyboardWhenNotVisible",
                typeof(bool), typeof(Behaviours), new UIPropertyMetadata(false));

        /// <summary>
        /// Sets the hide keyboard when not visible.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetHideKeyboardWhenNotVisible(DependencyObject element, bool value)
        {
            // Stored per element, so each field decides whether hiding its element also hides the
            // keyboard.
            element.SetValue(HideKeyboardWhenNotVisibleProperty, value);
        }

        /// <summary>
        /// Gets the hide keyboard when not visible.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static bool GetHideKeyboardWhenNotVisible(DependencyObject element)
        {
            // False unless set.
            return (bool)element.GetValue(HideKeyboardWhenNotVisibleProperty);
        }

        /// <summary>
        /// When set, keyboard is visible so hide right panel area if required.
        /// </summary>
        public static readonly DependencyProperty KeyboardVisibleProperty =
            DependencyProperty.RegisterAttached("KeyboardVisible",
                typeof(bool), typeof(Behaviours),
                new UIPropertyMetadata(false, KeyboardVisiblePropertyChanged));

        /// <summary>
        /// Sets the keyboard is visible.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetKeyboardVisible(DependencyObject element, bool value)
        {
            // KeyboardVisiblePropertyChanged runs only when the effective value changes, so
            // setting the current value again raises no event.
            element.SetValue(KeyboardVisibleProperty, value);
        }

        /// <summary>
        /// Gets the keyboard is visible.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static bool GetKeyboardVisible(DependencyObject element)
        {
            // False unless set.
            return (bool)element.GetValue(KeyboardVisibleProperty);
        }

        /// <summary>
        /// Raises the visible change event
        /// </summary>
        private static void KeyboardVisiblePropertyChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            // Only a UIElement can raise routed events; on any other object the value changes
            // silently.
            if (d is UIElement elt)
            {
                // The arguments carry no value, so handlers read GetKeyboardVisible. The event
                // bubbles, so an ancestor panel can react.
                elt.RaiseEvent(new RoutedEventArgs(KeyboardVisibleChangedEvent));
            }
        }

        /// <summary>
        /// The keyboard is now visible, hide right panel if required.
        /// </summary>
        public static readonly RoutedEvent KeyboardVisibleChangedEvent = EventManager.RegisterRoutedEvent(
            "KeyboardVisibleChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Behaviours));

        /// <summary>
        /// Adds the keyboard visible changed handler.
        /// </summary>
        public static void AddKeyboardVisibleChangedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            // This Add/Remove pair lets XAML attach KeyboardVisibleChanged handlers; objects that
            // are not UIElements are ignored.
            if (d is UIElement elt)
            {
                elt.AddHandler(KeyboardVisibleChangedEvent, handler);
            }
        }

        /// <summary>
        /// Removes the keyboard visible changed handler.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="handler">The handler.</param>
        public static void RemoveKeyboardVisibleChangedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            // Must receive the same handler instance that was added, or nothing is removed.
            if (d is UIElement elt)
            {
                elt.RemoveHandler(KeyboardVisibleChangedEvent, handler);
            }
        }

        /// <summary>
        /// When set to true, the input manager will send text to the current control instead
        /// of keystrokes.  Require for international support.
        /// </summary>
        public static readonly DependencyProperty IsKeyboardWindowTextProperty =
            DependencyProperty.RegisterAttached("IsKeyboardWindowText", typeof(bool), typeof(Behaviours),
                                                new UIPropertyMetadata(false));

        /// <summary>
        /// Sets a value indicating whether this is text.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetIsKeyboardWindowText(DependencyObject element, bool value)
        {
            // Defaults to false, so fields receive keystrokes unless they opt in to text.
            element.SetValue(IsKeyboardWindowTextProperty, value);
        }

        /// <summary>
        /// Gets a value indicating whether this is text.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static bool GetIsKeyboardWindowText(DependencyObject element)
        {
            // False unless set.
            return (bool)element.GetValue(IsKeyboardWindowTextProperty);
        }

        /// <summary>
        /// Allow the input to be accepted even when it is invalid.
        /// </summary>
        public static readonly DependencyProperty AllowOkIfInvalidProperty =
            DependencyProperty.RegisterAttached("AllowOkIfInvalid", typeof(bool), typeof(Behaviours),
                                                new UIPropertyMetadata(false));

        /// <summary>
        /// Sets the allow ok if invalid.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetAllowOkIfInvalid(DependencyObject element, bool value)
        {
            // Defaults to false, so invalid input blocks OK unless a field opts in.
            element.SetValue(AllowOkIfInvalidProperty, value);
        }

        /// <summary>
        /// Gets the allow ok if invalid.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static bool GetAllowOkIfInvalid(DependencyObject element)
        {
            // False unless set.
            return (bool)element.GetValue(AllowOkIfInvalidProperty);
        }

        /// <summary>
        /// Real Value Mode -- Turn editor into absolute or relative.
        /// </summary>
        public static readonly DependencyProperty RealValueModeProperty =
            DependencyProperty.RegisterAttached("RealValueMode", typeof(RealValueLinkingMode), typeof(Behaviours),
                                                new PropertyMetadata(RealValueLinkingMode.Absolute));

        /// <summary>
        /// Sets the real value mode.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetRealValueMode(DependencyObject element, RealValueLinkingMode value)
        {
            // Stored on the field, so each editor keeps its own absolute or relative mode.
            element.SetValue(RealValueModeProperty, value);
        }

        /// <summary>
        /// Gets the real value mode.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static RealValueLinkingMode GetRealValueMode(DependencyObject element)
        {
            // Absolute when never set.
            return (RealValueLinkingMode)element.GetValue(RealValueModeProperty);
        }
    }
}
