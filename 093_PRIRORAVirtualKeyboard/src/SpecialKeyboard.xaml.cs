/*
 * Code-behind for a keyboard derived from KeyboardBase; a click on its OK button raises the
 * input-accepted event that KeyboardBase provides.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Interaction logic for SpecialKeyboard.xaml
    /// </summary>
    public partial class SpecialKeyboard : KeyboardBase
    {
        public SpecialKeyboard()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseInputAcceptedEvent();
        }
    }
}
