/*
 * Provides the attached Context property that binds a TriggerContext to the element it presents,
 * plus helpers that forward toggle and end requests to that context.
 */
using System;
using System.Windows;

namespace PRIRORA.GUIUtils
{
    public static class Presentation
    {
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.RegisterAttached("Context", typeof(TriggerContext), typeof(Presentation),
            new PropertyMetadata(null, OnContextChanged));

        public static void SetContext(DependencyObject element, TriggerContext value)
        {
            element.SetValue(ContextProperty, value);
        }

        public static TriggerContext GetContext(DependencyObject element)
        {
            return (TriggerContext)element.GetValue(ContextProperty);
        }

        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reads the new value; clearing the property returns here and leaves the previous
            // context's Target as it was.
            var context = GetContext(d);
            if (context == null)
                return;

            var frameworkElement = d as FrameworkElement;
            if (frameworkElement == null)
            {
                // Resetting to null first means the rejected element keeps no context; the
                // re-entrant change callback returns at the null check.
                SetContext(d, null);
                throw new InvalidOperationException("Can only apply presenter to " + typeof(DependencyObject));
            }

            context.Target = frameworkElement;
        }

        /// <summary>
        /// Returns false without effect when the element has no context, so callers can tell
        /// whether anything was toggled.
        /// </summary>
        public static bool ToggleDisplayState(DependencyObject element, FrameworkElement invoker = null)
        {
            var context = GetContext(element);
            if (context == null)
                return false;
            context.ToggleDisplayState(invoker);
            return true;
        }

        public static bool EndDisplay(DependencyObject element)
        {
            var context = GetContext(element);
            if (context == null)
                return false;
            context.EndDisplay();
            return true;
        }
    }
}
