/*
 * Code-behind for the focused input's parameters panel; each click on ShowGainButton flips its
 * Checked value, so repeated clicks toggle it on and off.
 */
using System.Windows;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class FocusInputParametersView
    {
        public FocusInputParametersView()
        {
            InitializeComponent();
        }


        private void ShowGainButton_OnClick(object sender, RoutedEventArgs e)
        {
            ShowGainButton.Checked = !ShowGainButton.Checked;
        }
    }
}
