/*
 * Code-behind for the gain compensation view of a focused input channel; the constructor only
 * loads the XAML-defined layout.
 */
using System.Windows;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class FocusInputChannelGainCompensationView
    {
        public FocusInputChannelGainCompensationView()
        {
            InitializeComponent();
        }
    }
}
