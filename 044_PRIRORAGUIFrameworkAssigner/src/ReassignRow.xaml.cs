/*
 * Code-behind for a user control that only loads its XAML layout.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows.Controls;

    public partial class ReassignRow : UserControl
    {
        public ReassignRow()
        {
            InitializeComponent();
        }
    }
}
