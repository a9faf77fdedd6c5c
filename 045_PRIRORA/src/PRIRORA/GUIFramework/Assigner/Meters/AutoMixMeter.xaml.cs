using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for AutoMixMeter.xaml
    /// </summary>
    public partial class AutoMixMeter : UserControl
    {
        /// <summary>
        /// Empty panel; everything it shows comes from the XAML markup.
        /// </summary>
        public AutoMixMeter()
        {
            InitializeComponent();
        }
    }
}
