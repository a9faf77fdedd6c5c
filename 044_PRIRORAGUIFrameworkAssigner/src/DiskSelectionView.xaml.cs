/*
 * Code-behind for a UserControl. The constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for DiskSelectionView.xaml
    /// </summary>
    public partial class DiskSelectionView : UserControl
    {
        public DiskSelectionView()
        {
            InitializeComponent();
        }
    }
}
