/*
 * Code-behind for a Border-derived view whose constructor does nothing but load its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    /// <summary>
    /// Interaction logic for TemperatureStatusView.xaml
    /// </summary>
    public partial class TemperatureStatusView : Border
    {
        public TemperatureStatusView()
        {
            InitializeComponent();
        }
    }
}
