/*
 * Hosts a meter view whose MaxDisplayBars is bound by default to the DataContext's MaxDisplayBars.
 * Its change callback copies each new value into the DataContext when that is a MeterViewModel.
 * LargeScale, PeakHoldVisibility and LazyUpdate are plain dependency properties with defaults and
 * no change callbacks here.
 */
using System.Windows;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    ///     Interaction logic for SignalMeter.xaml
    /// </summary>
    public partial class SignalMeter
    {
        public SignalMeter()
        {
            InitializeComponent();
            // A path-only binding reads from DataContext. Setting MaxDisplayBars directly replaces
            // this one-way binding, and the callback then writes the local value into the view
            // model.
            SetBinding(MaxDisplayBarsProperty, "MaxDisplayBars"); // defaults to data binding
        }

        public static readonly DependencyProperty MaxDisplayBarsProperty = DependencyProperty.Register(
            "MaxDisplayBars",
            typeof(int), typeof(SignalMeter),
            new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));


        private static void OnMaxDisplayBarsPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            SignalMeter viewContainer = (SignalMeter)source;
            // A null DataContext, or one of any other type, is ignored.
            MeterViewModel viewModel = viewContainer.DataContext as MeterViewModel;
            if (viewModel != null)
            {
                viewModel.MaxDisplayBars = viewContainer.MaxDisplayBars;
            }
        }

        public int MaxDisplayBars
        {
            get { return (int)GetValue(MaxDisplayBarsProperty); }
            set { SetValue(MaxDisplayBarsProperty, value); }
        }


        /// <summary>
        /// Defaults to false; this class attaches no callback to it.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty = DependencyProperty.Register("LargeScale",
            typeof (bool), typeof (SignalMeter), new UIPropertyMetadata(false));


        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility", typeof (Visibility), typeof (SignalMeter),
                new UIPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty LazyUpdateProperty = DependencyProperty.Register("LazyUpdate",
            typeof (bool), typeof (SignalMeter), new UIPropertyMetadata(false));

        // set if you want to show a bigger than default meter
        public bool LargeScale
        {
            get { return (bool) GetValue(LargeScaleProperty); }
            set { SetValue(LargeScaleProperty, value); }
        }

        public Visibility PeakHoldVisibility
        {
            get { return (Visibility) GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        public bool LazyUpdate
        {
            get { return (bool) GetValue(LazyUpdateProperty); }
            set { SetValue(LazyUpdateProperty, value); }
        }
    }
}
