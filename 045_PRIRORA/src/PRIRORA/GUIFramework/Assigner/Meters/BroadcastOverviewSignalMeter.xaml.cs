/*
 * Keeps the OverloadActive flag of a signal meter in step with the overload state of its view
 * model's meter bars by polling on a dispatcher timer that all instances share. The view model is
 * captured from DataContext. The loaded and unloaded handlers attach and detach this instance's
 * Tick handler. Each tick ORs the overload state of every entry of every bar. ZoomMode switches
 * between normal and enlarged size and border thickness.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.MeterSlotsLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastOverviewSignalMeter : MeterView
    {
        /// <summary>
        /// Identifies the <see cref="OverloadActive"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OverloadActiveProperty =
                DependencyProperty.Register("OverloadActive",
                typeof(bool),
                typeof(BroadcastOverviewSignalMeter),
                new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="ZoomMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty =
                DependencyProperty.Register("ZoomMode",
                typeof(bool),
                typeof(BroadcastOverviewSignalMeter),
                new PropertyMetadata(false, (se, e) => ((BroadcastOverviewSignalMeter)se).UpdateSize()));

       /// <summary>
       /// The static constructor creates this timer once and all instances share it; instances only
       /// add or remove their own Tick handler.
       /// </summary>
       private static readonly DispatcherTimer s_refreshTimer;
        private MeterViewModel meterViewModel;

        /// <summary>
        /// Zoom mode doubles the width (26 to 52) and the right border (1 to 2) but raises the
        /// height from 58 to 135, which is not an exact doubling.
        /// </summary>
        private const double m_broadcastOverviewSignalMeterHeight = 58;
        private const double m_broadcastOverviewSignalMeterZoomModeHeight = 135;
        private const double m_broadcastOverviewSignalMeterWidth = 26;
        private const double m_broadcastOverviewSignalMeterZoomModeWidth = 52;
        private Thickness normalBorderThickness = new Thickness(0, 0, 1, 0);
        private Thickness zoomModeBorderThickness = new Thickness(0, 0, 2, 0);

        public BroadcastOverviewSignalMeter()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            this.Height = m_broadcastOverviewSignalMeterHeight;
            this.Width = m_broadcastOverviewSignalMeterWidth;
            this.BorderThickness = normalBorderThickness;
        }

        static BroadcastOverviewSignalMeter()
        {
            //Periodically we pull down the overload state of the underlying meter bars to update the meter's overload state.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs), 
                    IsEnabled = true
                };
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A DataContext that is not a MeterViewModel leaves the previous meterViewModel in
            // place.
            if (DataContext is MeterViewModel meter)
            {
                meterViewModel = meter;
            }
        }

        /// <summary>
        /// Pairs with Meter_OnUnloaded, which removes the handler added here.
        /// </summary>
        private void Meter_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            }
        }

        private void Meter_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        public bool OverloadActive
        {
            get => (bool)GetValue(OverloadActiveProperty);
            set => SetValue(OverloadActiveProperty, value);
        }

        public bool ZoomMode
        {
            get => (bool)GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }

        private void UpdateSize()
        {
            Height = ZoomMode ? m_broadcastOverviewSignalMeterZoomModeHeight : m_broadcastOverviewSignalMeterHeight;
            Width = ZoomMode ? m_broadcastOverviewSignalMeterZoomModeWidth : m_broadcastOverviewSignalMeterWidth;
            BorderThickness = ZoomMode ? zoomModeBorderThickness : normalBorderThickness;
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // With no view model or no bars the tick returns early and OverloadActive keeps its
            // last value, whereas ShowOverload being false clears it.
            if (meterViewModel?.SingleMeterBars == null) return;

            bool previousOverloadState = OverloadActive;
            // Starts false, so a tick with ShowOverload off or with no overloaded entry clears the
            // flag.
            bool currentOverloadState = false;

            //Only update the overload state if we're actually showing the overload indicators
            if (meterViewModel.ShowOverload)
            {
                // The result is true if any entry in any bar is overloaded. For example, with two
                // bars where only the second has an overloaded entry, the first bar's loop
                // finishes, the second sets the flag, and the outer loop still visits any later
                // bars.
                foreach (var singleMeterInfo in meterViewModel.SingleMeterBars)
                {
                    if (singleMeterInfo.MeterEntries == null)
                    {
                        continue;
                    }

                    foreach (MeterEntry entry in singleMeterInfo.MeterEntries)
                    {
                        // Overload takes priority for the whole meter bar, so stop checking this bar's entries.
                        if (MeterSlotsLib.MeterSlots.GetMeterOverload(entry))
                        {
                            currentOverloadState = true;
                            break;
                        }
                    }
                }
            }

            // Writing only on change skips the SetValue call on ticks where the state is steady.
            if (currentOverloadState != previousOverloadState)
            {
                OverloadActive = currentOverloadState;
            }
        }
    }
}
