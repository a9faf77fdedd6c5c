/*
 * Code-behind for a ButtonView subclass. The constructor only loads the control's XAML-defined
 * content.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ColourEditableLedSwitchButtonViewModel.xaml
    /// </summary>
    public partial class ColourEditableLedSwitchButtonView : ButtonView
    {
        public ColourEditableLedSwitchButtonView()
        {
            InitializeComponent();
        }
    }
}
