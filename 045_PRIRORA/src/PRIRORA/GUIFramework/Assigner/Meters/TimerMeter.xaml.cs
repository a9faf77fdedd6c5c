/*
 * Shows a timer reading split into Hours, Minutes and Seconds strings. On each display update, the
 * TimerMeterViewModel found in DataContext turns the MeteredValue reading into a TimeSpan. Each
 * component is formatted with DisplayFormat. A reading equal to NullValue (0 here), or a missing
 * view model or metered value, sets all three strings to NullValueDisplay.
 */
using System;
using System.Windows;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// A meter that displays a timer value as hours, minutes and seconds.
    /// </summary>
    public partial class TimerMeter
    {
        private const string BlankDisplay = "--";

        #region Dependency properties

        public static readonly DependencyProperty HoursProperty =
            DependencyProperty.Register("Hours",
                typeof(string),
                typeof(TimerMeter),
                new PropertyMetadata("--"));

        public static readonly DependencyProperty MinutesProperty =
            DependencyProperty.Register("Minutes",
                typeof (string),
                typeof (TimerMeter),
                new PropertyMetadata("--"));

        public static readonly DependencyProperty SecondsProperty =
            DependencyProperty.Register("Seconds",
                typeof (string),
                typeof (TimerMeter),
                new PropertyMetadata("--"));

        #endregion

        #region Properties

        public string Hours
        {
            get => (string)GetValue(HoursProperty);
            set => SetValue(HoursProperty, value);
        }

        public string Minutes
        {
            get => (string) GetValue(MinutesProperty);
            set => SetValue(MinutesProperty, value);
        }

        public string Seconds
        {
            get => (string) GetValue(SecondsProperty);
            set => SetValue(SecondsProperty, value);
        }

        /// <summary>
        /// Null whenever DataContext is not a TimerMeterViewModel, and UpdateDisplay then shows
        /// blanks.
        /// </summary>
        private TimerMeterViewModel ViewModel => DataContext as TimerMeterViewModel;

        #endregion

        #region Constructors

        public TimerMeter()
        {
            // With NullValue 0, a reading of exactly zero displays as blanks rather than zeros.
            MeteredValue = new MeteredValue { NullValue = 0, ConversionMethod = MeteredValue.SlotValueConversionMethod.Current, CombinationMethod = MeteredValue.MultiSlotCombinationMethod.SumAll };
            // Replaces the inherited null text with "--", matching the dependency property
            // defaults.
            NullValueDisplay = BlankDisplay;
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sealed and does not call the base implementation, so this meter never updates ValueText
        /// or Value.
        /// </summary>
        protected sealed override void UpdateDisplay()
        {
            var vm = ViewModel;
            var mtr = MeteredValue;

            if (vm != null && mtr != null)
            {
                var val = mtr.Value;
                if (val.Equals(mtr.NullValue))
                {
                    var display = NullValueDisplay;
                    Hours = display;
                    Minutes = display;
                    Seconds = display;
                }
                else
                {
                    // TimeSpan components wrap, and Hours is the hour part within a day, so 26 h 5
                    // min gives Hours 2 and Minutes 5; days are not displayed. With a
                    // DisplayFormat of "00", 5 minutes renders as "05".
                    var span = vm.GetTimerDuration(mtr.Value);
                    Seconds = span.Seconds.ToString(DisplayFormat);
                    Minutes = span.Minutes.ToString(DisplayFormat);
                    Hours = span.Hours.ToString(DisplayFormat);
                }
            }
            else
            {
                var display = NullValueDisplay;
                Hours = display;
                Minutes = display;
                Seconds = display;
            }
        }

        #endregion
    }
}
