/*
 * Code-behind for a HoldButtonView subclass. The constructor only loads the control's XAML-defined
 * content.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ColourEditableLedSwitchHoldButtonView.xaml
    /// </summary>
    public partial class ColourEditableLedSwitchHoldButtonView : HoldButtonView
    {
        public ColourEditableLedSwitchHoldButtonView()
        {
            InitializeComponent();
        }
    }
}
