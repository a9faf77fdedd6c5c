/*
 * Code-behind for the focused output's parameters view; it only loads its XAML layout.
 */
namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class FocusOutputParametersView
    {
        public FocusOutputParametersView()
        {
            InitializeComponent();
        }
    }
}
