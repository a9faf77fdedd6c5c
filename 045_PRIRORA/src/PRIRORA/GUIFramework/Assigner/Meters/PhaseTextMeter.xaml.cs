using System;

using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class PhaseTextMeter : MeterView
    {
        /// <summary>
        /// The shared timer ticks at MeterSettings.MeterUpdateMs times this factor. For example, a
        /// MeterUpdateMs of 25 gives one tick every 100 ms.
        /// </summary>
        private const double MeterReadingUpdateFactor = 4.0;
        private const double InitDisplayVal = 0.0;
        private const double MinSignalLevel = 0.005; // below this gets clamped to zero

        private double currentReading;
        /// <summary>
        /// All instances share this timer, and the first one constructed creates it. It is never
        /// stopped, so an instance gets ticks only while OnVisibilityChanged has it subscribed.
        /// </summary>
        private static DispatcherTimer s_refreshTimer; // for updating meters at a slower rate than the driver

        #region Properties

        private int barNum;

        /// <summary>
        /// Meter Bar Number for this Meter instance
        /// </summary>
        public int BarNum
        {
            get { return barNum; }
            set { barNum = value; }
        }

        private MeterFormatConverter.SingleMeterBarInfo meterInfo;

        /// <summary>
        /// Single Meter Bar Information for this Meter instance.
        /// </summary>
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get { return meterInfo; }
            set { meterInfo = value; }
        }

        #endregion Properties

        #region DependencyProperty

        /// <summary>
        /// Meter's Locked Reading
        /// </summary>
        public static readonly DependencyProperty MeterReadingProperty =
            DependencyProperty.Register("MeterReading", typeof(double), typeof(PhaseTextMeter), new PropertyMetadata(InitDisplayVal));

        /// <summary>
        /// This Meter's Current Colour
        /// </summary>
        public static readonly DependencyProperty MeterReadingColourProperty =
            DependencyProperty.Register("MeterReadingColour", typeof(LedColourType), typeof(PhaseTextMeter), new PropertyMetadata(LedColourType.MeterGreen));

        /// <summary>
        /// Positive Phase Colour
        /// </summary>
        public static readonly DependencyProperty PositiveColourProperty =
            DependencyProperty.Register("PositiveColour", typeof(LedColourType), typeof(PhaseTextMeter), new PropertyMetadata(LedColourType.MeterOrange));

        /// <summary>
        /// Negative Phase Colour
        /// </summary>
        public static readonly DependencyProperty NegativeColourProperty =
            DependencyProperty.Register("NegativeColour", typeof(LedColourType), typeof(PhaseTextMeter), new PropertyMetadata(LedColourType.MeterYellow));

        #endregion DependencyProperty

        #region Constructor

        public PhaseTextMeter()
        {
            InitializeComponent();
            BarNum = 0;       // assume 0 until changed by owner
            IsVisibleChanged += OnVisibilityChanged;

            // configure the static timer, and start it.
            if (s_refreshTimer == null)
            {
                // Ticks run at Send priority on the dispatcher of the thread that built the first
                // meter.
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs * MeterReadingUpdateFactor),
                    IsEnabled = true
                };
            }
        }

        #endregion

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            base.OnSingleMeterBarsPropertyChanged();

            UpdateMeterInfo();
        }

        #region Properties

        /// <summary>
        /// Meter Locked Reading.
        /// </summary>
        public double MeterReading
        {
            get => (double)GetValue(MeterReadingProperty);
            set => SetValue(MeterReadingProperty, value);
        }

        /// <summary>
        /// Meter Reading Colour.
        /// </summary>
        public LedColourType MeterReadingColour
        {
            get => (LedColourType)GetValue(MeterReadingColourProperty);
            set => SetValue(MeterReadingColourProperty, value);
        }

        /// <summary>
        /// Positive Phase Colour.
        /// </summary>
        public LedColourType PositiveColour
        {
            get => (LedColourType)GetValue(PositiveColourProperty);
            set => SetValue(PositiveColourProperty, value);
        }

        /// <summary>
        /// Negative Phase Colour.
        /// </summary>
        public LedColourType NegativeColour
        {
            get => (LedColourType)GetValue(NegativeColourProperty);
            set => SetValue(NegativeColourProperty, value);
        }

        #endregion Properties

        /// <summary>
        /// Manage visibility of meter array
        /// </summary>
        private void UpdateMeterInfo()
        {
            // make sure list is initialized
            if (SingleMeterBars == null || BarNum < 0 || BarNum >= SingleMeterBars.Count)
            {
                MeterInfo = null;
                // Collapsing makes IsVisible false, which also unsubscribes this meter from the
                // timer.
                Visibility = Visibility.Collapsed;
                return;
            }

            // get the definition of meter assigned to this bar number, and presume its visible
            MeterInfo = SingleMeterBars[BarNum];
            // The reading is cleared here, but the display does not change until the next tick
            // calls UpdateDisplay.
            currentReading = 0.0;

            Visibility = MeterInfo == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Only a bar with exactly one entry is read. Otherwise the last reading is shown
            // again, which is zero after a reset.
            if ((MeterInfo != null) && IsVisible && (MeterInfo.MeterEntries.Count == 1))
            {
                double meterReading = MeterSlotsLib.MeterSlots.GetRawMeterValue(MeterInfo.MeterEntries[0]);
                currentReading = double.IsNaN(meterReading) ? 0.0 : meterReading;

                // check if signal level is sufficiently low
                if (Math.Abs(currentReading) < MinSignalLevel)
                {
                    // A reading of -0.004 becomes 0, so the meter shows green instead of the
                    // negative colour.
                    currentReading = 0.0;
                }
            }

            UpdateDisplay();
        }

        /// <summary>
        /// Update UI
        /// </summary>
        private void UpdateDisplay()
        {
            MeterReading = currentReading;

            // Exact zero, including -0.0, is green. Any other value takes the phase colour for its
            // sign.
            if (currentReading.Equals(0.0))
            {
                MeterReadingColour = LedColourType.MeterGreen;
            }
            else
            {
                MeterReadingColour = currentReading > 0.0 ? PositiveColour : NegativeColour;
            }
        }

        /// <summary>
        /// A meter subscribes only while it is visible, so hidden meters never read slots.
        /// IsVisibleChanged fires only on a real change, which keeps each add paired with a remove.
        /// Removing a handler that is not attached does nothing. In the designer the meter never
        /// subscribes.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible && !DesignerProperties.GetIsInDesignMode(this))
            {
                // re-init
                currentReading = 0.0;
                UpdateDisplay();

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else
            {
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                }
            }
        }
    }
}
