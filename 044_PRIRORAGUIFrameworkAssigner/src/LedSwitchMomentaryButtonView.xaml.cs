/*
 * Code-behind that only loads the XAML of the momentary LED switch button view and declares no
 * members beyond its constructor.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for LedSwitchMomentaryButtonView.xaml
    /// </summary>
    public partial class LedSwitchMomentaryButtonView
    {
        public LedSwitchMomentaryButtonView()
        {
            InitializeComponent();
        }
    }
}
