/*
 * Code-behind for a UsageLevelBarView subclass; its constructor only loads the XAML layout.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class PercentageUsageLevelBarView : UsageLevelBarView
    {
        public PercentageUsageLevelBarView()
        {
            InitializeComponent();
        }
    }
}
