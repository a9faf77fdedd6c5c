using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for LedSwitchButtonView.xaml.
    /// </summary>
    public partial class LedSwitchButtonView : ButtonView
    {
        /// <summary>
        /// Loads the XAML, which adds no content of its own to ButtonView.
        /// </summary>
        public LedSwitchButtonView()
        {
            InitializeComponent();
        }
    }
}
