/*
 * Shows the peak level of one meter bar as dBFS text in a WPF control. The bar list and bar limit
 * are bound from the DataContext, and the list is copied into a private snapshot. The bar at
 * _meterIndex supplies the meter entries. One static DispatcherTimer is shared by every instance,
 * and each loaded, visible instance attaches its own Tick handler. On each tick the handler reads
 * the raw values, converts them to decibels, keeps the maximum and writes LevelText. The handler
 * is detached when the control unloads or is hidden.
 */
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class FsMeterTextDisplay : MeterTextDisplayControl
    {
        #region Variables/Constants

        /// <summary>
        /// Floor level used at start, on reset and for NaN or non-positive readings; readings below
        /// it are also lifted to it by the Math.Max in the tick handler.
        /// </summary>
        private const double INIT_DISPLAY_DB_VAL = -120.0;
        private const double MAX_DISPLAY_DB_VAL = 0.0;
        /// <summary>
        /// Tick interval of the shared timer, in milliseconds.
        /// </summary>
        private const double UPDATE_MS = 100;

        /// <summary>
        /// Latest peak in dB, overwritten on each visible tick before formatting.
        /// </summary>
        private double _curDBValue = INIT_DISPLAY_DB_VAL;

        private string _displayedText;

        /// <summary>
        /// Meter numbers of the selected bar's entries, refilled whenever the bound list changes
        /// and the index is in range.
        /// </summary>
        private readonly List<int> _meterNumbers;

        private int _meterIndex;

        /// <summary>
        /// Private snapshot of the bound list; MeterInfo reads only from this copy.
        /// </summary>
        private List<SingleMeterBarInfo> _meterBars = new List<SingleMeterBarInfo>();

        /// <summary>
        /// Static, so the first constructed instance creates it and all later instances share it.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;
        #endregion

        #region Dependency Properties - .NET XAML dependency property registration
        public static readonly DependencyProperty MaxDisplayBarsProperty =
            DependencyProperty.Register("MaxDisplayBars", typeof(int), typeof(FsMeterTextDisplay),
                                        new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));

        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<SingleMeterBarInfo>), typeof(FsMeterTextDisplay),
                                        new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        /// <summary>
        /// The empty-string default matters: the tick handler calls LevelText.Equals, which needs a
        /// non-null value.
        /// </summary>
        public static readonly DependencyProperty LevelTextProperty =
            DependencyProperty.Register("LevelText", typeof(string), typeof(FsMeterTextDisplay),
                                        new UIPropertyMetadata("", OnLevelTextPropertyChanged));

        #endregion

        public FsMeterTextDisplay()
        {
            _meterNumbers = new List<int>();

            InitializeComponent();
            
            // The timer is started here (IsEnabled) at Send priority and is never stopped;
            // instances only attach and detach handlers.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send);
                s_refreshTimer.Interval = TimeSpan.FromMilliseconds(UPDATE_MS);
                s_refreshTimer.IsEnabled = true;
            }

            DataContextChanged += OnDataContextChanged;
        }

        #region Event Handlers

        /// <summary>
        /// Sets up the data bindings required for the Meter Text display.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="dependencyPropertyChangedEventArgs">The event arguments.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The paths resolve against the new DataContext, so the bindings are set again on
            // every DataContext change.
            SetBinding(SingleMeterBarsProperty, new Binding("SingleMeterBars"));
            SetBinding(MaxDisplayBarsProperty, new Binding("MaxDisplayBars"));
        }

        #endregion

        #region Dependency Properties - .NET XAML dependency property CLR accessors

        #region MaxDisplayBars

        private static void OnMaxDisplayBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FsMeterTextDisplay control = (FsMeterTextDisplay) source;
            var mvm = control.DataContext as MeterViewModel;
            // Pushes the new limit back to the view model only when the DataContext is a
            // MeterViewModel; any other context ignores it.
            if (mvm != null) mvm.MaxDisplayBars = control.MaxDisplayBars;
        }

        public int MaxDisplayBars
        {
            get { return (int) GetValue(MaxDisplayBarsProperty); }
            set { SetValue(MaxDisplayBarsProperty, value); }
        }
        #endregion

        #region SingleMeterBars

        private SingleMeterBarInfo MeterInfo
        {
            get
            {
                // An out-of-range index yields null, which callers treat as no meter selected.
                if (_meterIndex < 0 || _meterIndex >= _meterBars.Count) return null;
                return _meterBars[_meterIndex];
            }
        }

        private static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FsMeterTextDisplay control = (FsMeterTextDisplay) source;
            // Cleared before the null check, so a null list leaves an empty snapshot and a
            // collapsed control.
            control._meterBars.Clear();
            if (control.SingleMeterBars == null)
            {
                control.Visibility = Visibility.Collapsed;
                return;
            }

            control._meterBars.AddRange(control.SingleMeterBars.ToArray());

            // An index with no matching bar hides the control instead of showing stale text.
            if (control._meterIndex < 0 || control._meterIndex >= control._meterBars.Count)
            {
                control.Visibility = Visibility.Collapsed;
                return;
            }

            if (control.MeterInfo != null)
            {
                control._meterNumbers.Clear();
                foreach (var descriptor in control.MeterInfo.MeterEntries) control._meterNumbers.Add(descriptor.MeterNum);
            }

            // Drop the old peak and blank the text so a new bar starts from the floor.
            control._curDBValue = INIT_DISPLAY_DB_VAL;
            control.ResetMeterDisplay();
            control.Visibility = Visibility.Visible;
        }

        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }
        #endregion

        #region LevelText

        private static void OnLevelTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FsMeterTextDisplay control = (FsMeterTextDisplay)source;
            control._displayedText = control.LevelText;
        }

        public string LevelText
        {
            get { return (string) GetValue(LevelTextProperty); }
            set { SetValue(LevelTextProperty, value); }
        }

        #endregion

        #endregion

        #region General UI Events

        void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                // Seeded with the floor, so a bar with no entries still shows -120.0dBFS.
                double maxLinearV = INIT_DISPLAY_DB_VAL;
                if (MeterInfo != null)
                {
                    double rawValue, dbF;
                    foreach (var descriptor in MeterInfo.MeterEntries)
                    {
                        rawValue = MeterSlotsLib.MeterSlots.GetRawMeterValue(descriptor);
                        // Log10 is undefined for zero, negative or NaN input, so these readings
                        // count as the floor.
                        if (Double.IsNaN(rawValue) || rawValue <= 0.0)
                        {
                            dbF = INIT_DISPLAY_DB_VAL;
                        }
                        else
                        {
                            // Amplitude to dB: raw 0.5 gives about -6.02, raw 1.0 gives 0.0, and
                            // raw 2.0 gives about +6.02.
                            dbF = 20.0 * Math.Log10(rawValue);
                        }
                        // Keeps the loudest entry; entries at -6.02 and -20.0 give -6.02.
                        maxLinearV = Math.Max(maxLinearV, dbF);
                    }
                }
                _curDBValue = maxLinearV;
                FormatLevelText();
            }
            else
            {
                // While hidden, the text is cleared once; the empty-string check avoids rewriting
                // it on every tick.
                if (!LevelText.Equals("")) ResetMeterDisplay();
            }
        }

        /// <summary>
        /// Formats the meter bar's signal level for output on-screen.
        /// </summary>
        private void FormatLevelText()
        {
            // Positive levels are clamped, so +6.02 shows as "0.0dBFS" and -6.02 shows as
            // "-6.0dBFS", with the decimal separator set by the current culture.
            if (_curDBValue > 0.0)
            {
                LevelText = MAX_DISPLAY_DB_VAL.ToString("0.0") + "dBFS";
            }
            else
            {
                LevelText = _curDBValue.ToString("0.0") + "dBFS";
            }
        }

        /// <summary>
        /// Sets all Meter Bar elements to their default value.
        /// </summary>
        private void ResetMeterDisplay()
        {
            LevelText = "";
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription even if Load fires
        /// more than once.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                _curDBValue = INIT_DISPLAY_DB_VAL;

                ResetMeterDisplay();

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        /// <summary>
        /// Detaches only this instance; the shared timer keeps running for the others.
        /// </summary>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }


        /// <summary>
        /// Showing the control displays the floor text at once and reattaches the handler, with
        /// remove-then-add avoiding double ticks. Hiding the control detaches the handler.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                _curDBValue = INIT_DISPLAY_DB_VAL;
                FormatLevelText();
                
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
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

        #endregion
    }
}
