using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BlitsGeneratorProgressMeter.xaml
    /// </summary>
    public partial class BlitsGeneratorProgressMeter : Control
    {
        /// <summary>
        /// The default style is looked up once, when the type is first used; if no application or
        /// resource exists then, the default is null.
        /// </summary>
        public static readonly DependencyProperty MeterBarStyleProperty =
            DependencyProperty.Register(nameof(MeterBarStyle), typeof(Style),
            typeof(BlitsGeneratorProgressMeter),
            new PropertyMetadata(Application.Current?.TryFindResource(typeof(BlitsGeneratorProgressMeterBar))));

        public BlitsGeneratorProgressMeter()
        {
            InitializeComponent();
        }

        public Style MeterBarStyle
        {
            get { return (Style)GetValue(MeterBarStyleProperty); }
            set { SetValue(MeterBarStyleProperty, value); }
        }
    }
}
