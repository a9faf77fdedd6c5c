using static PRIRORA.DisplayUtils.MeterFormatConverter;
using System;
using System.Windows;
using System.Windows.Media;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for AutoMixThresholdMeter.xaml
    /// </summary>
    public partial class AutoMixThresholdMeter : MeterView
    {
        /// <summary>
        /// Visual host to pass to the create method, so we don't have to poll for it.
        /// </summary>
        private readonly AutoMixThresholdMeterVisualHostInterface mVisualHostInterface;

        public AutoMixThresholdMeter()
        {
            InitializeComponent();

            // Created after InitializeComponent so visualWrapper1 already exists when handed to
            // the host.
            mVisualHostInterface = new AutoMixThresholdMeterVisualHostInterface();
            mVisualHostInterface.InitialiseHostedVisuals(visualWrapper1);
        }
        
        #region Dependency Property Definitions

        /// <summary>
        /// Property that indicates if we have gotten meter source info yet.
        /// Set back to false when the meter has no source bars.
        /// </summary>
        public bool HasMeterSourceInfo
        {
            get { return (bool)GetValue(HasMeterSourceInfoProperty); }
            set { SetValue(HasMeterSourceInfoProperty, value); }
        }
        /// <summary>
        /// Stays false until source bars arrive.
        /// </summary>
        public static readonly DependencyProperty HasMeterSourceInfoProperty = DependencyProperty.Register("HasMeterSourceInfo", typeof(bool), typeof(AutoMixThresholdMeter), new PropertyMetadata(false));


        #endregion

        #region Dependency Properties

        /// <summary>
        /// Text displayed on the indicator.
        /// </summary>
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(AutoMixThresholdMeter), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Brush used to fill active/powered part of meter bar.
        /// </summary>
        public Brush LitFill
        {
            get { return (Brush)GetValue(LitFillProperty); }
            set { SetValue(LitFillProperty, value); }
        }
        public static readonly DependencyProperty LitFillProperty = DependencyProperty.Register("LitFill", typeof(Brush), typeof(AutoMixThresholdMeter), new PropertyMetadata(null));

        /// <summary>
        /// Brush used for unlit meter labels.
        /// </summary>
        public Brush UnlitLabelBrush
        {
            get { return (Brush)GetValue(UnlitLabelBrushProperty); }
            set { SetValue(UnlitLabelBrushProperty, value); }
        }
        public static readonly DependencyProperty UnlitLabelBrushProperty = DependencyProperty.Register("UnlitLabelBrush", typeof(Brush), typeof(AutoMixThresholdMeter), new PropertyMetadata(null));

        /// <summary>
        /// Brush used for lit meter labels.
        /// </summary>
        public Brush LitLabelBrush
        {
          get { return (Brush)GetValue(LitLabelBrushProperty); }
          set { SetValue(LitLabelBrushProperty, value); }
        }
        public static readonly DependencyProperty LitLabelBrushProperty = DependencyProperty.Register("LitLabelBrush", typeof(Brush), typeof(AutoMixThresholdMeter), new PropertyMetadata(null));

        #endregion

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            SingleMeterBarInfo singleMeterBarInfo = null;
            // The host always receives a one-element array, whose element is null when there is no
            // source. Only the first bar is used.
            if (SingleMeterBars == null || SingleMeterBars.Count < 1)
            {
                HasMeterSourceInfo = false;
            }
            else
            {
                //The threshold meter only has a single meter bar
                singleMeterBarInfo = SingleMeterBars[0];
                HasMeterSourceInfo = true;
            }
            mVisualHostInterface.SetMeterBarInfo(new SingleMeterBarInfo[] { singleMeterBarInfo });
        }

        /// <summary>
        /// Called at the Loaded and Unloaded events of the UI element
        /// </summary>
        private void OnLoadedOrUnloaded(object sender, RoutedEventArgs e)
        {
            // Reads IsLoaded rather than the event kind, so one handler serves both events.
            mVisualHostInterface.SetIsLoaded(IsLoaded);
        }

        /// <summary>
        /// Called when the IsVisible property changes from false to true and vice versa
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            mVisualHostInterface.SetIsVisible(IsVisible);
        }

        /// <summary>
        /// Detect changes in the meter size and inform the visual implementation
        /// </summary>
        protected override void OnRenderSizeChanged( SizeChangedInfo sizeInfo )
        {
            // Brushes, label and font reach the host only here, so changes to them take effect at
            // the next size change.
            mVisualHostInterface.SetMeterDimensions(RenderSize.Width, RenderSize.Height);
            // All four brushes must be set before first layout, because GetAsFrozen on a null
            // brush throws. Frozen copies can be shared across threads and do not follow later
            // edits to the originals.
            mVisualHostInterface.SetIndicatorBrushes((Brush)LitFill.GetAsFrozen(), (Brush)Background.GetAsFrozen(), (Brush)LitLabelBrush.GetAsFrozen(), (Brush)UnlitLabelBrush.GetAsFrozen());
            // The same label is passed for both texts.
            mVisualHostInterface.SetIndicatorText(Label, Label);
            mVisualHostInterface.SetTextFontParameters(FontFamily, FontWeight, FontStyle, FontSize);
        }
    }
}
