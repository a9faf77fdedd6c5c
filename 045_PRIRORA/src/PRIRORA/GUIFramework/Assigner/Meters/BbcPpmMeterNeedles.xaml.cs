/*
 * Code-behind for a needle display control that only loads its XAML layout when constructed.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BbcPpmMeterNeedles.xaml
    /// </summary>
    public partial class BbcPpmMeterNeedles : UserControl
    {
        public BbcPpmMeterNeedles()
        {
            InitializeComponent();
        }
    }
}
