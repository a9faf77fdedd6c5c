/*
 * Provides the code-behind for a XAML-defined meter control. It copies its MaxDisplayBars
 * dependency property into its MeterViewModel data context each time the value changes.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// An MeterView that also displays overload icons
    /// </summary>
    public partial class OverloadableSignalMeter : UserControl
    {
        public OverloadableSignalMeter()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// No default is given for the int type, so the value starts at 0. The callback therefore
        /// first runs when a non-zero value is set.
        /// </summary>
        public static readonly DependencyProperty MaxDisplayBarsProperty = DependencyProperty.Register(
          nameof(MaxDisplayBars), typeof(int), typeof(OverloadableSignalMeter), new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));

        static void OnMaxDisplayBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            OverloadableSignalMeter signalMeter = (OverloadableSignalMeter)source;
            // Only a MeterViewModel data context receives the value; a null or other context is
            // ignored. A view model assigned later gets nothing until MaxDisplayBars changes
            // again.
            if (signalMeter.DataContext is MeterViewModel meterViewModel)
            {
                meterViewModel.MaxDisplayBars = signalMeter.MaxDisplayBars;
            }
        }

        public int MaxDisplayBars
        {
            get { return (int)GetValue(MaxDisplayBarsProperty); }
            set { SetValue(MaxDisplayBarsProperty, value); }
        }
    }
}
