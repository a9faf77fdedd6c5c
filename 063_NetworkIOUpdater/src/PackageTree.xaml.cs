/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace NetworkIOUpdater
{
    public partial class PackageTree : UserControl
    {
        #region constructor

        public PackageTree()
        {
            InitializeComponent();
        }

        #endregion

    }
}
