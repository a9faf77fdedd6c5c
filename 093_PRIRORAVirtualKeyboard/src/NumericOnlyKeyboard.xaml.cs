/*
 * Numeric keypad with absolute/relative mode buttons plus plus/minus, clear and OK keys. The mode
 * buttons keep one of the pair checked and push the chosen mode to the shared KeyboardWindow
 * instance. SetLinkingMode only updates the buttons, so the window can bring them in line without
 * triggering a change back. Plus/minus, clear and OK do not edit the text here; they raise
 * bubbling routed events for ancestors to handle.
 */
using PRIRORA.NetworkTypes;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Interaction logic for NumericOnlyKeyboard.xaml
    /// </summary>
    public partial class NumericOnlyKeyboard : KeyboardBase
    {
        #region class VriableInitialization
        public NumericOnlyKeyboard()
        {
            this.InitializeComponent();

            // Absolute is checked at start, matching the Absolute default of the RealValueMode
            // attached property.
            this.absButton.Checked = true;
        }
        #endregion
        /// <summary>
        /// TogglePlusMinus Routed Event
        /// </summary>
        public static readonly RoutedEvent TogglePlusMinusEvent = EventManager.RegisterRoutedEvent(
            "TogglePlusMinus", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommonKeyboard));

        /// <summary>
        /// Occurs when the user has made changes to the number
        /// </summary>
        public event RoutedEventHandler TogglePlusMinus
        {
            // Handlers go through the routed event system, and because the event bubbles,
            // ancestors can handle it too.
            add { this.AddHandler(TogglePlusMinusEvent, value); }
            remove { this.RemoveHandler(TogglePlusMinusEvent, value); }
        }

        private void RaiseTogglePlusMinusEvent()
        {
            this.RaiseEvent(new RoutedEventArgs(TogglePlusMinusEvent));
        }

        /// <summary>
        /// ClearInput Routed Event
        /// </summary>
        public static readonly RoutedEvent ClearInputEvent = EventManager.RegisterRoutedEvent(
            "ClearInput", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommonKeyboard));

        /// <summary>
        /// Occurs when the user asks to clear the input
        /// </summary>
        public event RoutedEventHandler ClearInput
        {
            add { this.AddHandler(ClearInputEvent, value); }
            remove { this.RemoveHandler(ClearInputEvent, value); }
        }

        private void RaiseClearInputEvent()
        {
            this.RaiseEvent(new RoutedEventArgs(ClearInputEvent));
        }

        private void AbsButton_Click(object sender, RoutedEventArgs e)
        {
            // Both flags are set explicitly so only the pressed button stays checked.
            this.absButton.Checked = true;
            this.relButton.Checked = false;

            // The mode is applied through the window singleton, so the window must already exist
            // when this button is clicked.
            KeyboardWindow.Instance.SetRealValueMode(RealValueLinkingMode.Absolute);
        }

        private void RelButton_Click(object sender, RoutedEventArgs e)
        {
            this.absButton.Checked = false;
            this.relButton.Checked = true;

            KeyboardWindow.Instance.SetRealValueMode(RealValueLinkingMode.Relative);
        }

        private void TogglePlusMinus_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseTogglePlusMinusEvent();
        }

        private void ClearInput_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseClearInputEvent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseInputAcceptedEvent();
        }

        /// <summary>
        /// Checks the absolute or relative button to match the given linking mode.
        /// </summary>
        internal void SetLinkingMode(RealValueLinkingMode mode)
        {
            // A mode that is neither Absolute nor Relative leaves both buttons unchecked.
            this.absButton.Checked = mode == RealValueLinkingMode.Absolute;
            this.relButton.Checked = mode == RealValueLinkingMode.Relative;
        }
    }
}
