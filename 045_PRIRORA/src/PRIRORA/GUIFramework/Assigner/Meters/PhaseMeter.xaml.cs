/*
 * Shows one phase reading as a marker on a centred scale: the tick reads the chosen bar's single
 * meter entry, and UpdateDisplay turns it into LevelProportion between 0 and 1 and a
 * LevelMarkerColour of positive, negative or off for the XAML to bind. Instances share one static
 * DispatcherTimer and subscribe their tick while visible and outside the designer. Changing
 * SingleMeterBars picks the bar at BarNum and hides the control when there is none.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class PhaseMeter
    {
        /// <summary>
        /// UpdateDisplay writes LevelMarkerColour and LevelProportion, and reads Scale,
        /// PositiveColour and NegativeColour.
        /// </summary>
        public static readonly DependencyProperty LevelMarkerColourProperty = DependencyProperty.Register(nameof(LevelMarkerColour), typeof(LedColourType), typeof(PhaseMeter), new PropertyMetadata(LedColourType.Off));
        public static readonly DependencyProperty LevelProportionProperty = DependencyProperty.Register(nameof(LevelProportion), typeof(double), typeof(PhaseMeter), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(nameof(Scale), typeof(double), typeof(PhaseMeter), new PropertyMetadata(1.0));
        public static readonly DependencyProperty PositiveColourProperty = DependencyProperty.Register(nameof(PositiveColour), typeof(LedColourType), typeof(PhaseMeter), new PropertyMetadata(LedColourType.Green));
        public static readonly DependencyProperty NegativeColourProperty = DependencyProperty.Register(nameof(NegativeColour), typeof(LedColourType), typeof(PhaseMeter), new PropertyMetadata(LedColourType.Red));
        public static readonly DependencyProperty PhaseMeterMarkerOpacityMaskProperty = DependencyProperty.Register(nameof(PhaseMeterMarkerOpacityMask), typeof(System.Windows.Media.Brush), typeof(PhaseMeter), new PropertyMetadata(null));


        public PhaseMeter()
        {
            InitializeComponent();
            // BarNum is a plain property read by UpdateMeterInfo, so a new value applies when
            // SingleMeterBars next changes.
            BarNum = 0;
            IsVisibleChanged += OnVisibilityChanged;
            // The first meter creates the shared timer at Send priority, enabled at once; later
            // instances reuse it.
            if (s_refreshTimer is null)
            {
                s_refreshTimer = new(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSlotsLib.MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }
        }

        // plain accessor/mutators
        public int BarNum { get; set; }
        /// <summary>
        /// Set by UpdateMeterInfo to the bar at BarNum, or null.
        /// </summary>
        public SingleMeterBarInfo MeterInfo { get; set; }

        //////////////////////////////////////////////////////////////////////

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            // The base handling runs first, then the bar is picked from the new list.
            base.OnSingleMeterBarsPropertyChanged();
            UpdateMeterInfo();
        }

        public LedColourType LevelMarkerColour
        {
            get => (LedColourType)GetValue(LevelMarkerColourProperty);
            set => SetValue(LevelMarkerColourProperty, value);
        }
        public double LevelProportion
        {
            get => (double)GetValue(LevelProportionProperty);
            set => SetValue(LevelProportionProperty, value);
        }
        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }
        public LedColourType PositiveColour
        {
            get => (LedColourType)GetValue(PositiveColourProperty);
            set => SetValue(PositiveColourProperty, value);
        }
        public LedColourType NegativeColour
        {
            get => (LedColourType)GetValue(NegativeColourProperty);
            set => SetValue(NegativeColourProperty, value);
        }

        public System.Windows.Media.Brush PhaseMeterMarkerOpacityMask
        {
            get => (System.Windows.Media.Brush)GetValue(PhaseMeterMarkerOpacityMaskProperty);
            set => SetValue(PhaseMeterMarkerOpacityMaskProperty, value);
        }

        //////////////////////////////////////////////////////////////////////

        private const double MinSignalLevel = 0.005;
        /// <summary>
        /// Readings under MinSignalLevel in magnitude count as zero, so 0.003 or -0.004 shows the
        /// centred, unlit marker.
        /// </summary>
        private const double InitDisplayVal = 0.0;

        /// <summary>
        /// Latest signed reading, kept between ticks and mapped onto the scale by UpdateDisplay.
        /// </summary>
        private double width;

        private static DispatcherTimer s_refreshTimer;

        //////////////////////////////////////////////////////////////////////

        private void UpdateMeterInfo()
        {
            // A null list or out-of-range BarNum clears MeterInfo, which stops the tick from
            // reading, and collapses the control.
            if (SingleMeterBars == null || BarNum < 0 || BarNum >= SingleMeterBars.Count)
            {
                MeterInfo = null;
                Visibility = Visibility.Collapsed;
                return;
            }
            MeterInfo = SingleMeterBars[BarNum];
            // Reset so the marker does not show the previous bar's reading.
            width = 0.0;
            Visibility = MeterInfo is null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Only single-entry bars are read; otherwise width keeps its last value and the
            // display is redrawn unchanged.
            if (MeterInfo != null && IsVisible && MeterInfo.MeterEntries.Count == 1)
            {
                double level = MeterSlotsLib.MeterSlots.GetRawMeterValue(MeterInfo.MeterEntries[0]);   // GUI Thread
                width = double.IsNaN(level) ? 0.0 : level;
                if (Math.Abs(width) < MinSignalLevel)
                {
                    width = 0.0;
                }
            }

            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Maps -Scale..+Scale onto 0..1: with Scale 1, 0.5 gives (0.5 + 1) / 2 = 0.75, -1
            // gives 0 and 0 gives the centre 0.5; readings beyond ±Scale fall outside 0..1.
            LevelProportion = (width + Scale) / (2.0 * Scale);
            // Exactly zero, including readings snapped by the tick, turns the marker off;
            // otherwise the sign picks the colour.
            LevelMarkerColour = width.Equals(0) ? LedColourType.Off : width > 0.0 ? PositiveColour : NegativeColour;
        }

        //Attach or dettach events and timers on becoming visible or invisible.
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // In design mode the else branch runs, so the designer never subscribes to the timer.
            if (IsVisible && !DesignerProperties.GetIsInDesignMode(this))
            {
                // Starts from the centre before the first tick arrives.
                width = InitDisplayVal;
                UpdateDisplay();   // Process data now even if we are not even attached yet
                if (s_refreshTimer is not null)
                {
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else if (s_refreshTimer is not null)
            {
                // Hidden meters detach from the shared timer.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }
    }
}
