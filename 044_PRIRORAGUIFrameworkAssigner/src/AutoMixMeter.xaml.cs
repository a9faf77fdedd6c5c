/*
 * Code-behind for the AutoMixMeter view, whose constructor only loads its XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for AutoMixMeter.xaml
    /// </summary>
    public partial class AutoMixMeter : AssignerControlView
    {
        #region constructor
       
        public AutoMixMeter()
        {
            InitializeComponent();
        }
        #endregion
    }
}
