/*
 * Code-behind for the gain compensation calibration view; the constructor only loads its XAML
 * layout.
 */
namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class GainCompensationCalibrationView
    {
        public GainCompensationCalibrationView()
        {
            InitializeComponent();
        }
    }
}
