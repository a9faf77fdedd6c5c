/*
 * Code-behind for another UsageLevelBarView subclass; its constructor only loads the XAML layout.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class ProportionUsageLevelBarView : UsageLevelBarView
    {
        public ProportionUsageLevelBarView()
        {
            InitializeComponent();
        }
    }

}
