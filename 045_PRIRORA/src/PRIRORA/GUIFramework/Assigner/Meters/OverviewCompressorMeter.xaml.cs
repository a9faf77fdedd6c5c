/*
 * Hosts the compressor overview meter defined in its XAML and exposes ZoomMode, a dependency
 * property defaulting to false that bindings and styles can set.
 */
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for OverviewCompressorMeter.xaml
    /// </summary>
    public partial class OverviewCompressorMeter
    {
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(nameof(ZoomMode), typeof(bool), typeof(OverviewCompressorMeter), new PropertyMetadata(false));

        public OverviewCompressorMeter()
        {
            InitializeComponent();
        }

        public bool ZoomMode
        {
            get => (bool)GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }
    }
}
