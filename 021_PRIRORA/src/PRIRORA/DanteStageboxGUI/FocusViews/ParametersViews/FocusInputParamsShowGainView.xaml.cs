/*
 * Code-behind for the show-gain parameters view; it only loads the XAML-defined layout.
 */
namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class FocusInputParamsShowGainView
    {
        public FocusInputParamsShowGainView()
        {
            InitializeComponent();
        }

    }
}
