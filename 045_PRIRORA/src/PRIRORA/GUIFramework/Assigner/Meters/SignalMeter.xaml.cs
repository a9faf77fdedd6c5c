/*
 * User control whose MaxDisplayBars is kept in sync with a MeterViewModel data context. Each data
 * context change binds the property to the context's MaxDisplayBars path. Each property change
 * writes the value back into the view model when the context is a MeterViewModel. LargeScale,
 * PeakHoldVisibility and LazyUpdate are plain dependency properties with defaults and no
 * callbacks.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for SignalMeter.xaml
    /// </summary>
    public partial class SignalMeter : UserControl
    {
        /// <summary>
        /// No default value is given, so it starts at 0. A change runs
        /// MaxDisplayBarsPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty MaxDisplayBarsProperty =
            DependencyProperty.Register("MaxDisplayBars", typeof (int), typeof (SignalMeter),
                                        new PropertyMetadata(MaxDisplayBarsPropertyChanged));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty = DependencyProperty.Register("LargeScale",
                                                                                                   typeof(bool),
                                                                                                   typeof (SignalMeter),
                                                                                                   new UIPropertyMetadata(
                                                                                                       false));

        /// <summary>
        /// Defaults to Visible.
        /// </summary>
        public static readonly DependencyProperty PeakHoldVisibilityProperty = DependencyProperty.Register(
            "PeakHoldVisibility",
            typeof(Visibility),
            typeof (SignalMeter),
            new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty LazyUpdateProperty = DependencyProperty.Register(
            "LazyUpdate",
            typeof(bool),
            typeof (SignalMeter),
            new UIPropertyMetadata(false));
       
        public SignalMeter()
        {           
            InitializeComponent();

            // The binding is set up on each data context change, not in the constructor, so every
            // new context is bound.
            DataContextChanged += SignalMeterDataContextChanged;
     
        }

        private void SignalMeterDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // SetBinding with a path string binds to MaxDisplayBars on the current DataContext.
            // When that value arrives, the change callback writes it back into a MeterViewModel
            // context.
            SetBinding(MaxDisplayBarsProperty, "MaxDisplayBars");
        }

        private static void MaxDisplayBarsPropertyChanged(
                                                            DependencyObject source,
                                                            DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered for SignalMeter, so the source is a SignalMeter instance.
            SignalMeter signalmeter = (SignalMeter)source;

            // Any other DataContext type skips the write-back. The control's own value still
            // changes.
            MeterViewModel mvm = signalmeter.DataContext as MeterViewModel;
            if (mvm != null)
            {
                mvm.MaxDisplayBars = signalmeter.MaxDisplayBars;    
            }
        }

        public int MaxDisplayBars
        {
            get
            {
                return (int)GetValue(MaxDisplayBarsProperty);
            }
            set
            {
                SetValue(MaxDisplayBarsProperty, value);
            }
        }

       

        public bool LargeScale
        {
            get 
            { 
                return (bool) GetValue(LargeScaleProperty); 
            }
            set 
            { 
                SetValue(LargeScaleProperty, value); 
            }
        }

        public Visibility PeakHoldVisibility
        {
            get
            {
                return (Visibility)GetValue(PeakHoldVisibilityProperty);
            }
            set
            {
                SetValue(PeakHoldVisibilityProperty, value);
            }
        }

        public bool LazyUpdate
        {
            get
            {
                return (bool) GetValue(LazyUpdateProperty);
            }
            set
            {
                SetValue(LazyUpdateProperty, value);
            }
        }
    }
}
