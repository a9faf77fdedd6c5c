/*
 * Gives the on-screen keyboards a shared base. Subclasses raise a bubbling InputAccepted routed
 * event, and Buttons offers a live view of the keyboard buttons in the visual tree.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
    public class KeyboardBase : UserControl
    {
        /// <summary>
        /// Registered with bubble routing, so handlers on any ancestor of the keyboard also receive
        /// it.
        /// </summary>
        public static readonly RoutedEvent InputAcceptedEvent = EventManager.RegisterRoutedEvent(
            "InputAccepted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeyboardBase));

        /// <summary>
        /// The Enter Key on the Keyboard was pressed.
        /// </summary>
        public event RoutedEventHandler InputAccepted
        {
            add { AddHandler(InputAcceptedEvent, value); }
            remove { RemoveHandler(InputAcceptedEvent, value); }
        }

        protected void RaiseInputAcceptedEvent()
        {
            RaiseEvent(new RoutedEventArgs(InputAcceptedEvent) { Source = this });
        }

        internal IEnumerable<KeyboardButtonBase> Buttons
        {
            get
            {
                // The visual tree is walked again on every read, so buttons added or removed later
                // are included.
                return this.GetVisualChildren<KeyboardButtonBase>();
            }
        }
    }
}
