/*
 * Code-behind for the Dante module status view; the constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup
{
    public partial class DanteModuleStatusView
    {
        public DanteModuleStatusView()
        {
            InitializeComponent();
        }
    }
}
