/*
 * Shows the level of one meter as text in decibels. All instances of this class share a static
 * DispatcherTimer with a fixed 100 ms interval. The control binds SingleMeterBars and
 * MaxDisplayBars to its DataContext each time that context changes. The list handler then
 * snapshots the bar infos and collects the meter numbers of the selected bar. Each tick takes the
 * largest decibel value among the selected bar's entries, and UpdateLevelText formats it: blank
 * for 0, capped text above 140. Instances listen to the timer while loaded and visible and leave
 * it when unloaded or hidden.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for SplMeterTextDisplay.xaml
    /// </summary>
    public partial class SplMeterTextDisplay : MeterTextDisplayControl
    {
        /// <summary>
        /// Separate from SplMeterBar's timer. It is created and started once, by the first
        /// instance.
        /// </summary>
        private static DispatcherTimer s_refreshTimer = null;

        Double m_currentMeterReading = INIT_DISPLAY_DB_VAL;

        // pseudo-defaults that should mostly get overridden by XAML binding
        private const Double INIT_DISPLAY_DB_VAL = 0;
        /// <summary>
        /// Readings above this show as "&gt;140" instead of a number.
        /// </summary>
        private const Double MAX_DISPLAY_DB_VAL = 140;

        /// <summary>
        /// These three mirror LevelText, SplText and FrWeightText and are updated by those
        /// properties' change callbacks.
        /// </summary>
        private string cachedLevelText;
        private string cachedSplText;
        private string cachedFrWeightText;

        private List<MeterFormatConverter.SingleMeterBarInfo> m_barInfos =
            new List<MeterFormatConverter.SingleMeterBarInfo>();
        /// <summary>
        /// MeterNum of each entry in the selected bar, rebuilt whenever the list changes to one
        /// that covers the selected index.
        /// </summary>
        private List<int> m_meterNumList;

        /// <summary>
        /// Index into m_barInfos used by MeterInfo.
        /// </summary>
        private int m_prevBarNo;

        public SplMeterTextDisplay()
        {
            m_meterNumList = new List<int>();

            InitializeComponent();

            const Double UPDATE_MS = 100; // meter export rate is ~10 Hz

            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send);
                s_refreshTimer.Interval = TimeSpan.FromMilliseconds(UPDATE_MS);
                s_refreshTimer.IsEnabled = true;
            }

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Both bindings are reapplied on every DataContext change, so their paths resolve against
        /// the new context. The MaxDisplayBars callback then writes the bound value back to a
        /// MeterViewModel context.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            SetBinding(SingleMeterBarsProperty, new Binding("SingleMeterBars"));
            SetBinding(MaxDisplayBarsProperty, new Binding("MaxDisplayBars"));
        }

        #region Max Display Bars Dependency Property

        public static readonly DependencyProperty MaxDisplayBarsProperty =
            DependencyProperty.Register("MaxDisplayBars", typeof(int), typeof(SplMeterTextDisplay),
                new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));

        /// <summary>
        /// Passes the value on only when the DataContext is a MeterViewModel. Otherwise the value
        /// stays on the control alone.
        /// </summary>
        private static void OnMaxDisplayBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay meter = (SplMeterTextDisplay)source;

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

        #region Single MeterBars Dependency Property

        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<MeterFormatConverter.SingleMeterBarInfo>),
                typeof(SplMeterTextDisplay), new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        /// <summary>
        /// Null when the index is outside the snapshot. The tick then leaves the reading at 0,
        /// which shows as blank text.
        /// </summary>
        private MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get
            {
                if (m_prevBarNo < 0 || m_prevBarNo >= m_barInfos.Count)
                {
                    return null;
                }

                return m_barInfos[m_prevBarNo];
            }
        }

        /// <summary>
        /// Copies the bound list, so later edits to that list object are ignored until the property
        /// is set again. A null list, or an index outside the list, collapses the control and
        /// leaves m_meterNumList as it was.
        /// </summary>
        private static void OnSingleMeterBarsPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay meter = (SplMeterTextDisplay)source;

            meter.m_barInfos.Clear();
            if (meter.SingleMeterBars == null)
            {
                meter.Visibility = Visibility.Collapsed;
                return;
            }

            meter.m_barInfos.AddRange(meter.SingleMeterBars.ToArray());

            if (meter.m_prevBarNo < 0 || meter.m_prevBarNo >= meter.m_barInfos.Count)
            {
                meter.Visibility = Visibility.Collapsed;
                return;
            }

            // GetMeterInfo
            if (meter.MeterInfo != null)
            {
                meter.m_meterNumList.Clear();

                foreach (var entry in meter.MeterInfo.MeterEntries)
                {
                    meter.m_meterNumList.Add(entry.MeterNum);
                }
            }

            // Zero is the "no signal" value; UpdateLevelText shows an empty string for it.
            meter.m_currentMeterReading = 0;

            meter.UpdateLevelText();
            meter.Visibility = Visibility.Visible;
        }

        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<MeterFormatConverter.SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        #endregion

        #region Level Text Dependency Property

        public static readonly DependencyProperty
            LevelTextProperty = DependencyProperty.Register("LevelText", typeof(String),
                typeof(SplMeterTextDisplay), new UIPropertyMetadata("", OnLevelTextPropertyChanged));

        private static void OnLevelTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay meterBar = (SplMeterTextDisplay)source;

            meterBar.cachedLevelText = meterBar.LevelText;
        }

        public string LevelText
        {
            get { return (String)GetValue(LevelTextProperty); }
            set { SetValue(LevelTextProperty, value); }
        }

        #endregion

        #region SPL Text Dependency Property

        public static readonly DependencyProperty
            SplTextProperty = DependencyProperty.Register("SplText", typeof(String),
                typeof(SplMeterTextDisplay), new UIPropertyMetadata("", OnSplTextPropertyChanged));

        private static void OnSplTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay meterBar = (SplMeterTextDisplay)source;

            meterBar.cachedSplText = meterBar.SplText;
        }

        public string SplText
        {
            get { return (String)GetValue(SplTextProperty); }
            set { SetValue(SplTextProperty, value); }
        }

        #endregion

        #region Fr. Weighting text Dependency Property

        /// <summary>
        /// The default text is "Flat" rather than empty.
        /// </summary>
        public static readonly DependencyProperty
            FrWeightTextProperty = DependencyProperty.Register("FrWeightText", typeof(String),
                typeof(SplMeterTextDisplay), new UIPropertyMetadata("Flat", OnFrWeightTextPropertyChanged));

        private static void OnFrWeightTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterTextDisplay meterBar = (SplMeterTextDisplay)source;

            meterBar.cachedFrWeightText = meterBar.FrWeightText;
        }

        public string FrWeightText
        {
            get { return (String)GetValue(FrWeightTextProperty); }
            set { SetValue(FrWeightTextProperty, value); }
        }

        #endregion

        /// <summary>
        /// When hidden, the text is cleared once and no meters are read. A raw value of 1000 gives
        /// 20*log10(1000) = 60 dB, shown as "60.0". A raw value of 0.5 gives about -6.02 dB, which
        /// the floor of 0 raises to 0, so the text is blank. NaN or non-positive values also give
        /// 0.
        /// </summary>
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                if (!LevelText.Equals(""))
                    LeaveSilence();

                return;
            }

            Double new_meterValue = INIT_DISPLAY_DB_VAL;

            if (MeterInfo != null)
            {
                foreach (var entry in MeterInfo.MeterEntries)
                {
                    Double from_currReading = MeterSlotsLib.MeterSlots.GetRawMeterValue(entry);

                    Double fs_converted_reading;

                    if (Double.IsNaN(from_currReading) || from_currReading <= 0)
                    {
                        fs_converted_reading = INIT_DISPLAY_DB_VAL;
                    }
                    else
                    {
                        fs_converted_reading = 20 * Math.Log10(from_currReading);
                    }

                    new_meterValue = Math.Max(new_meterValue, fs_converted_reading);
                }
            }

            m_currentMeterReading = new_meterValue;

            UpdateLevelText();
        }

        /// <summary>
        /// Order matters: the over-range test runs first, then 0 gives an empty string, and any
        /// other value is shown with one decimal place in the current culture. Exactly 140 is not
        /// over range and shows "140.0", while 140.04 shows "&gt;140".
        /// </summary>
        private void UpdateLevelText()
        {
            if (m_currentMeterReading > MAX_DISPLAY_DB_VAL)
            {
                LevelText = ">" + MAX_DISPLAY_DB_VAL.ToString("0");
                return;
            }

            if (m_currentMeterReading == 0)
            {
                LevelText = "";
                return;
            }

            LevelText = m_currentMeterReading.ToString("0.0");
        }

        private void LeaveSilence()
        {
            LevelText = "";
        }

        /// <summary>
        /// Starts from a blank reading, then subscribes. Removing the handler before adding it
        /// avoids a double handler.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                m_currentMeterReading = 0;

                UpdateLevelText();

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        /// <summary>
        /// Stops timer updates for this instance once it is unloaded.
        /// </summary>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        /// <summary>
        /// Becoming visible blanks the text and waits for the next tick rather than reading the
        /// meters at once. Hiding leaves the timer.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                m_currentMeterReading = 0;
                UpdateLevelText();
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
    }
}
