/*
 * Base view that turns a MeteredValue into a formatted ValueText string and keeps it current. All
 * instances share one static DispatcherTimer ticking every 100 ms. Each instance attaches its tick
 * handler when loaded or made visible and detaches it when unloaded or hidden. On each tick a
 * visible view refreshes its MeteredValue and reformats it. Changing MeterNum, MeteredValue or the
 * base's SingleMeterBars rebinds the MeteredValue to the selected bar entry and resets it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Base for meters that display a metered value as formatted text with a label.
    /// </summary>
    public class TextMeterView : MeterView
    {
        #region Private fields
        /// <summary>
        /// A DispatcherTimer created without an explicit Dispatcher uses the Dispatcher of the
        /// thread that first initialises this type, so every tick runs on that thread.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer;
        #endregion

        #region Constructors
        static TextMeterView()
        {
            // initialize timer once for all meters
            s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = TimeSpan.FromMilliseconds(100), IsEnabled = true };
        }

        /// <summary>
        /// Subscriptions to the shared timer are managed per instance from these lifecycle events,
        /// because the static timer's Tick event holds a reference to each subscribed view.
        /// </summary>
        public TextMeterView()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            IsVisibleChanged += OnIsVisibleChanged;
        }
        #endregion

        #region Dependency properties

        /// <summary>
        /// Selects the SingleMeterBars entry this view reads; changing it rebinds and resets the
        /// MeteredValue.
        /// </summary>
        public static readonly DependencyProperty MeterNumProperty =
            DependencyProperty.Register("MeterNum",
                typeof(int),
                typeof(TextMeterView),
                new PropertyMetadata(0, (d, e) => ((TextMeterView)d).UpdateMeterInfo()));

        public static readonly DependencyProperty MeterForegroundProperty =
            DependencyProperty.Register("MeterForeground",
                typeof(SolidColorBrush),
                typeof(TextMeterView),
                new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty MeterBackgroundProperty =
            DependencyProperty.Register("MeterBackground",
                typeof (SolidColorBrush),
                typeof (TextMeterView),
                new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Value mirrors the latest raw reading, while ValueText holds the formatted string.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                typeof (double),
                typeof (TextMeterView),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register("ValueText",
                typeof (string),
                typeof (TextMeterView),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ValueTextStyleProperty =
            DependencyProperty.Register("ValueTextStyle",
                typeof (Style),
                typeof (TextMeterView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText",
                typeof (string),
                typeof (TextMeterView),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty LabelTextStyleProperty =
            DependencyProperty.Register("LabelTextStyle",
                typeof (Style),
                typeof (TextMeterView),
                new PropertyMetadata(null));

        /// <summary>
        /// Numeric format string applied to the value; with the default F2, -3.5 shows as "-3.50".
        /// It has no change callback, so a new format appears on the next update or tick.
        /// </summary>
        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register("DisplayFormat",
                typeof(string),
                typeof(TextMeterView),
                new PropertyMetadata("F2"));

        /// <summary>
        /// Text shown when there is no MeteredValue or the reading equals its NullValue; changing
        /// it redraws immediately.
        /// </summary>
        public static readonly DependencyProperty NullValueDisplayProperty =
            DependencyProperty.Register("NullValueDisplay",
                typeof(string),
                typeof(TextMeterView),
                new PropertyMetadata("---", (d, e) => ((TextMeterView)d).UpdateDisplay()));

        public static readonly DependencyProperty MeteredValueProperty =
            DependencyProperty.Register("MeteredValue",
                typeof(MeteredValue),
                typeof(TextMeterView),
                new PropertyMetadata(null, (d, e) => ((TextMeterView)d).UpdateMeterInfo()));
        #endregion

        #region Properties

        public int MeterNum
        {
            get => (int)GetValue(MeterNumProperty);
            set => SetValue(MeterNumProperty, value);
        }

        public SolidColorBrush MeterForeground
        {
            get => (SolidColorBrush)GetValue(MeterForegroundProperty);
            set => SetValue(MeterForegroundProperty, value);
        }

        public SolidColorBrush MeterBackground
        {
            get => (SolidColorBrush)GetValue(MeterBackgroundProperty);
            set => SetValue(MeterBackgroundProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string ValueText
        {
            get => (string)GetValue(ValueTextProperty);
            set => SetValue(ValueTextProperty, value);
        }

        public Style ValueTextStyle
        {
            get => (Style)GetValue(ValueTextStyleProperty);
            set => SetValue(ValueTextStyleProperty, value);
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public Style LabelTextStyle
        {
            get => (Style)GetValue(LabelTextStyleProperty);
            set => SetValue(LabelTextStyleProperty, value);
        }

        public string DisplayFormat
        {
            get => (string)GetValue(DisplayFormatProperty);
            set => SetValue(DisplayFormatProperty, value);
        }

        public string NullValueDisplay
        {
            get => (string)GetValue(NullValueDisplayProperty);
            set => SetValue(NullValueDisplayProperty, value);
        }

        public MeteredValue MeteredValue
        {
            get => (MeteredValue)GetValue(MeteredValueProperty);
            set => SetValue(MeteredValueProperty, value);
        }
        #endregion

        #region Methods

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            UpdateMeterInfo();
        }

        /// <summary>
        /// A MeterNum out of range, or no SingleMeterBars, binds the MeteredValue to null rather
        /// than throwing; with three entries, MeterNum 3 or -1 gives null. The meter is then reset
        /// so it carries no readings from its previous source.
        /// </summary>
        private void UpdateMeterInfo()
        {
            var mtr = MeteredValue;
            if (mtr != null)
            {
                mtr.MeterInfo = (SingleMeterBars == null || MeterNum < 0 || MeterNum >= SingleMeterBars.Count) ? null : SingleMeterBars[MeterNum];
                mtr.Reset();
            }
            UpdateDisplay();
        }

        /// <summary>
        /// Subclasses override this to add their own presentation. Without a MeteredValue only
        /// ValueText changes, and Value keeps its last number.
        /// </summary>
        protected virtual void UpdateDisplay()
        {
            var mtr = MeteredValue;
            if (mtr == null)
            {
                ValueText = NullValueDisplay;
                return;
            }

            var value = mtr.Value;
            Value = value;
            // Equals is an exact comparison, so only a reading identical to NullValue shows
            // NullValueDisplay; Value is still set to that marker.
            ValueText = value.Equals(mtr.NullValue) ? NullValueDisplay : value.ToString(DisplayFormat);
        }

        /// <summary>
        /// Runs for every subscribed instance on each tick; hidden views skip both the refresh and
        /// the redraw.
        /// </summary>
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                var meter = MeteredValue;
                meter?.Refresh();
                UpdateDisplay();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Resetting here starts the meter fresh each time the view is loaded.
            var meter = MeteredValue;
            meter?.Reset();
            UpdateDisplay();
            // Removing before adding keeps a single subscription if Loaded fires again, or if
            // OnIsVisibleChanged has already subscribed.
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching stops ticks for an unloaded view, and the static timer's event no longer
            // keeps the view alive.
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Always detaches first and reattaches only when visible, so toggling visibility never
            // stacks duplicate handlers.
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
                if (IsVisible)
                {
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }
        #endregion
    }
}
