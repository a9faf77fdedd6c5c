/*
 * Exposes meter display settings as WPF dependency properties and keeps BarWidth in step with the
 * control's size and bar count. When the inherited bar list changes, its items are placed into a
 * new SingleMeterBarsCollection. That change and every render-size change both recompute BarWidth
 * as the control's actual width split evenly across the bars, raised to at least MaxBarWidth.
 * Until a collection has been assigned, no width is computed and BarWidth stays at its default of
 * 0.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using PRIRORA.DisplayUtils.MeterFormatConverter;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for BroadcastSignalMeter.xaml
    /// </summary>
    public partial class BroadcastSignalMeter
    {
        #region Fields

        /// <summary>
        /// Acts as the lower bound in SetWidthOfBars: any computed width under 36 is raised to 36.
        /// </summary>
        private const double MaxBarWidth = 36;

        #endregion Fields

        #region Constructor

        public BroadcastSignalMeter()
        {
            this.InitializeComponent();
        }

        #endregion Constructor

        #region Dependency Properties

        /// <summary>
        /// Defaults to null, so SetWidthOfBars does nothing until OnSingleMeterBarsPropertyChanged
        /// assigns a collection.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsCollectionProperty =
            DependencyProperty.Register("SingleMeterBarsCollection",
                typeof(ObservableCollection<SingleMeterBarInfo>), typeof(BroadcastSignalMeter), new PropertyMetadata(null));

        public ObservableCollection<SingleMeterBarInfo> SingleMeterBarsCollection
        {
            get { return (ObservableCollection<SingleMeterBarInfo>)this.GetValue(SingleMeterBarsCollectionProperty); }
            set { this.SetValue(SingleMeterBarsCollectionProperty, value); }
        }

        /// <summary>
        /// LargeScale Dependency Property
        /// </summary>
        public static readonly DependencyProperty LargeScaleProperty =
            DependencyProperty.Register("LargeScale", typeof(bool), typeof(BroadcastSignalMeter),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets the LargeScale value.
        /// </summary>
        public bool LargeScale
        {
            get { return (bool)GetValue(LargeScaleProperty); }
            set { SetValue(LargeScaleProperty, value); }
        }

        /// <summary>
        /// PeakHoldVisibility Dependency Property
        /// </summary>
        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility", typeof(Visibility), typeof(BroadcastSignalMeter),
                new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets the PeakHoldVisibility value.
        /// </summary>
        public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        /// <summary>
        /// LazyUpdate Dependency Property
        /// </summary>
        public static readonly DependencyProperty LazyUpdateProperty =
            DependencyProperty.Register("LazyUpdate", typeof(bool), typeof(BroadcastSignalMeter),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets the LazyUpdate value.
        /// </summary>
        public bool LazyUpdate
        {
            get { return (bool)GetValue(LazyUpdateProperty); }
            set { SetValue(LazyUpdateProperty, value); }
        }

        /// <summary>
        /// ShowOverload Dependency Property
        /// </summary>
        public static readonly DependencyProperty ShowOverloadProperty =
            DependencyProperty.Register("ShowOverload", typeof(bool), typeof(BroadcastSignalMeter),
                new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the ShowOverload value.
        /// </summary>
        public bool ShowOverload
        {
            get { return (bool)GetValue(ShowOverloadProperty); }
            set { SetValue(ShowOverloadProperty, value); }
        }

        /// <summary>
        /// BarWidth Dependency Property
        /// </summary>
        public static readonly DependencyProperty BarWidthProperty =
            DependencyProperty.Register("BarWidth", typeof(double), typeof(BroadcastSignalMeter),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the BarWidth value.
        /// </summary>
        public double BarWidth
        {
            // Stays 0.0 until SetWidthOfBars runs with a non-null collection; that method is its
            // only writer here.
            get { return (double)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }

        #endregion Dependency Properties

        #region Event Handlers

        /// <summary>
        /// BarWidth depends on ActualWidth, so every resize must recompute it; the base call runs
        /// first to keep the inherited handling.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            SetWidthOfBars();
        }

        #endregion Event Handlers

        #region Methods
        /// <summary>
        /// Example: ActualWidth 200 with 4 bars gives 50, and Math.Max keeps 50; ActualWidth 100
        /// with 4 bars gives 25, which is raised to 36. An empty collection divides by zero in
        /// double arithmetic, giving infinity (or NaN at zero width) rather than an exception.
        /// </summary>
        private void SetWidthOfBars()
        {
            // Without this check, Count would be read on a null collection before any bars were
            // assigned.
            if (this.SingleMeterBarsCollection != null)
                this.BarWidth = Math.Max(MaxBarWidth, this.ActualWidth / this.SingleMeterBarsCollection.Count);
        }

        #endregion Methods

        #region Overridden Methods
        /// <summary>
        /// Runs after the base class handles a change to SingleMeterBars, rebuilding the bound
        /// collection and then the bar width.
        /// </summary>
        protected override void OnSingleMeterBarsPropertyChanged()
        {
            base.OnSingleMeterBarsPropertyChanged();

            // When SingleMeterBars becomes null, the previous SingleMeterBarsCollection is kept
            // rather than cleared.
            if (this.SingleMeterBars != null)
                this.SingleMeterBarsCollection = new ObservableCollection<SingleMeterBarInfo>(this.SingleMeterBars);

            // This runs even when SingleMeterBars is null, so it then recomputes against the
            // collection kept from earlier, if there is one.
            SetWidthOfBars();
        }
        #endregion
    }

}
