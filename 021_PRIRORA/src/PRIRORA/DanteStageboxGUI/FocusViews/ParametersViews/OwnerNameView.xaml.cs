/*
 * Code-behind for the owner name view, whose constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using VirtualKeyboard;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class OwnerNameView
    {
        public OwnerNameView()
        {
            InitializeComponent();
        }
    }
}
