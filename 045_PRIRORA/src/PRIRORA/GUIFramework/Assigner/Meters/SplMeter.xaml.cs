/*
 * A user control that holds three dependency properties for use from XAML: MaxDisplayBars,
 * PeakHoldVisibility (default Visible) and FsMode (default false). Only MaxDisplayBars has a
 * change callback. That callback passes the value on to the view model. PeakHoldVisibility and
 * FsMode just store values for bindings to read.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for SplMeter.xaml
    /// </summary>
    public partial class SplMeter : UserControl
    {
        public SplMeter()
        {
            InitializeComponent();
        }

        #region Max Display Bars Dependency Property

        public static readonly DependencyProperty MaxDisplayBarsProperty =
            DependencyProperty.Register("MaxDisplayBars", typeof(int), typeof(SplMeter),
                new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));

        /// <summary>
        /// Copies the new value into the DataContext only when that context is a MeterViewModel. A
        /// value set while the DataContext is null or of another type is not passed on, and this
        /// callback does not resend it when the context changes later.
        /// </summary>
        private static void OnMaxDisplayBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeter meter = (SplMeter)source;

            if (meter.DataContext is MeterViewModel viewModel)
            {
                viewModel.MaxDisplayBars = meter.MaxDisplayBars;
            }
        }

        public int MaxDisplayBars
        {
            get => (int)GetValue(MaxDisplayBarsProperty);
            set => SetValue(MaxDisplayBarsProperty, value);
        }

        #endregion


        #region PeakHoldVisibility Dependency Property

        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility", typeof(Visibility), typeof(SplMeter),
                new UIPropertyMetadata(Visibility.Visible));

        public Visibility PeakHoldVisibility
        {
            get => (Visibility)GetValue(PeakHoldVisibilityProperty);
            set => SetValue(PeakHoldVisibilityProperty, value);
        }

        #endregion

        #region FsMode Dependency Property

        public static readonly DependencyProperty FsModeProperty =
            DependencyProperty.Register("FsMode", typeof(bool), typeof(SplMeter),
                new UIPropertyMetadata(false));

        public bool FsMode
        {
            get => (bool)GetValue(FsModeProperty);
            set => SetValue(FsModeProperty, value);
        }

        #endregion
    }
}
