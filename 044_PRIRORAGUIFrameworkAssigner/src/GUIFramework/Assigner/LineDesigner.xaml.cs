using System.Windows;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace GUIFramework.Assigner
{
    /// <summary>
    ///     Interaction logic for OverviewCompressorMeterBar.xaml
    /// </summary>
    internal partial class OverviewCompressorMeterBar
    {
        public OverviewCompressorMeterBar()
        {
            InitializeComponent();
            // Aliased edges keep the thin meter edges crisp rather than blurred across pixel
            // boundaries.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
