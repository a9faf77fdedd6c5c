/*
 * Code-behind for the navigation arrows view; it only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class NavigationArrowsView
    {
        public NavigationArrowsView()
        {
            InitializeComponent();
        }
    }
}
