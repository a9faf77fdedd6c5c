/*
 * Code-behind for a broadcast compressor meter that exposes only the style of its meter bar as a
 * dependency property. The default style is looked up once, when the property is registered, from
 * application resources keyed by the BroadcastCompressorMeterBar type. It is null when no
 * application exists yet or no such resource is found.
 */
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastCompressorMeter
    {
        #region Constructors

        public BroadcastCompressorMeter() { InitializeComponent(); }

        #endregion

        #region Properties

        #region Dependency Properties

        /// <summary>
        /// Defines the style for the meter bar.
        /// </summary>
        public static readonly DependencyProperty MeterBarStyleProperty = DependencyProperty.Register(
            nameof(MeterBarStyle),
            typeof(Style),
            typeof(BroadcastCompressorMeter),
            new PropertyMetadata(Application.Current?.TryFindResource(typeof(BroadcastCompressorMeterBar))));

        #endregion

        #region Normal Properties

        /// <summary>
        ///     Defines the style for the meter bar.
        /// </summary>
        public Style MeterBarStyle
        {
            // The getter returns null when no default style was found and none has been assigned.
            get => (Style) GetValue(MeterBarStyleProperty);
            set => SetValue(MeterBarStyleProperty, value);
        }
        #endregion

        #endregion
    }
}
