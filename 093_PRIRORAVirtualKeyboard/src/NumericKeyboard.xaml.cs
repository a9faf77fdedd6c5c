/*
 * Numeric keypad whose only code-behind action is the OK button, which raises the base class's
 * input-accepted event for listeners.
 */
using System.Windows;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Interaction logic for NumericKeyboard.xaml
    /// </summary>
    public partial class NumericKeyboard : KeyboardBase
    {
        #region class Initialization
        public NumericKeyboard()
        {
            this.InitializeComponent();
        }
        #endregion

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseInputAcceptedEvent();
        }
    }
}
