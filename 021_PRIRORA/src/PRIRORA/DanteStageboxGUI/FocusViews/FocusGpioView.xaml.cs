/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    public partial class FocusGpioView : UserControl
    {
        public FocusGpioView()
        {
            InitializeComponent();
        }
    }
}
