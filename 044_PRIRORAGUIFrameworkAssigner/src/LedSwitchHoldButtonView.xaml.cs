/*
 * Loads its XAML markup through InitializeComponent and otherwise inherits HoldButtonView's style
 * and press-option properties unchanged.
 */
using System.Windows;

using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for LedSwitchHoldButtonView.xaml
    /// </summary>
    public partial class LedSwitchHoldButtonView : HoldButtonView
    {
        public LedSwitchHoldButtonView()
        {
            InitializeComponent();
        }
    }
}
