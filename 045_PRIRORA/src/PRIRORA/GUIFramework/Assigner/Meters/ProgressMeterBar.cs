/*
 * Progress bar control that takes its progress from a MeteredProgressLevel, which reads the first
 * entry of SingleMeterBars, and shows it by publishing ProgressPosLeft in pixels. One static
 * DispatcherTimer, created by the first instance, drives periodic Refresh for every instance. Each
 * instance attaches its Tick handler while loaded and visible, and detaches it on unload or when
 * hidden. OnProgressChanged turns the proportion into a pixel value. It writes ProgressPosLeft at
 * once when that value changes, and otherwise rewrites it at most every 0.2 s.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    ///   Simple progress bar control
    /// </summary>
    public class ProgressMeterBar : MeterBarControl
    {
        /// <summary>
        /// A new list calls OnSingleMeterInfoChange. A null or empty list collapses the control.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<SingleMeterBarInfo>), typeof(ProgressMeterBar),
                                        new PropertyMetadata((d, e) => ((ProgressMeterBar)d).OnSingleMeterInfoChange()));

        /// <summary>
        /// Pixel position of the progress edge minus PosOffset. It is written only by
        /// OnProgressChanged.
        /// </summary>
        public static readonly DependencyProperty ProgressPosLeftProperty = DependencyProperty.Register(
            "ProgressPosLeft", typeof (double), typeof (ProgressMeterBar), new PropertyMetadata(0.0));

        protected const MeterDisplayType DisplayType = MeterDisplayType.BlitsProgressBar;

        private const double DefaultDisplayMilliseconds = 0;       
        /// <summary>
        /// Last pixel progress. OnProgressChanged compares against it to find real level changes.
        /// </summary>
        private double m_previousAbsoluteProgress;
        /// <summary>
        /// Static, so every ProgressMeterBar shares one timer. Each instance adds its own Tick
        /// handler.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;
        /// <summary>
        /// Stopwatch ticks of the last ProgressPosLeft write. Setting it to 0 makes the
        /// elapsed-time test pass on the next call.
        /// </summary>
        private long m_lastUpdateTimeStamp;
        private const double PosOffset = 4.0;
        private MeteredProgressLevel m_meteredProgress;


        public ProgressMeterBar()
        {
            MeteredProgress = new MeteredProgressLevel(DefaultDisplayMilliseconds)
            {
                DisplayType = DisplayType,
            };

            // The first constructed instance creates the timer. Setting IsEnabled to true starts
            // it at once, with the interval taken from MeterSettings.MeterUpdateMs.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }

            Loaded += OnLoad;
            Unloaded += OnUnload;
            IsVisibleChanged += OnIsVisibleChanged;
        }     

        private MeteredProgressLevel MeteredProgress
        {
            get { return m_meteredProgress; }
            set { m_meteredProgress = value; }
        }

        private void OnSingleMeterInfoChange()
        {
            if (SingleMeterBars == null || SingleMeterBars.Count == 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            
            // Only the first entry drives this bar. Any further entries are ignored.
            MeteredProgress.MeterInfo = SingleMeterBars[0];
            MeteredProgress.Refresh();
            // Clearing the timestamp forces the next call to write ProgressPosLeft, even if the
            // pixel value is unchanged.
            m_lastUpdateTimeStamp = 0;
            OnProgressChanged();
            Visibility = Visibility.Visible;
        }

        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get
            {
                return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty);
            }
            set
            {
                SetValue(SingleMeterBarsProperty, value);
            }
        }

        public double ProgressPosLeft
        {
            get
            {
                return (double) GetValue(ProgressPosLeftProperty);
            }
            set
            {
                SetValue(ProgressPosLeftProperty, value);
            }
        }
  
        /// <summary>
        /// The pixel position depends on ActualWidth, so a resize has to recompute it.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            OnProgressChanged();
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {            
            MeteredProgress.Refresh();
            OnProgressChanged();
        }

     

        private void OnProgressChanged()
        {
            // Example: a proportion of 0.5 and a width of 201 give 100.5, which rounds up to 101.
            // A proportion of 1.2 and a width of 200 give 240, which clamps to 199. A negative
            // proportion gives 0.
            double proportion = MeteredProgress.Progress;
            double maxWidth = ActualWidth;
            // Bar does not fit in the available space, so reduce size
            double newAbsoluteProgress = Math.Ceiling(
                Math.Max(Math.Min(proportion*maxWidth, maxWidth - 1), 0.0));

            bool updateLevel = false;
            // React instantly on level changes
            if (newAbsoluteProgress != m_previousAbsoluteProgress)
            {
                m_previousAbsoluteProgress = newAbsoluteProgress;
                updateLevel = true;
            }

            // Some time has elapsed since last level update
            if (updateLevel ||
                System.Diagnostics.Stopwatch.GetTimestamp() - m_lastUpdateTimeStamp >
                System.Diagnostics.Stopwatch.Frequency * 0.2)
            {
                m_lastUpdateTimeStamp = System.Diagnostics.Stopwatch.GetTimestamp();
                // For example, a progress of 101 gives 97. A progress of 0 gives -4.
                ProgressPosLeft = m_previousAbsoluteProgress-PosOffset;
            }
        }

        protected virtual void OnLoad(object sender, RoutedEventArgs e)
        {
            // The handler is attached only if the control is visible on load. Removing before
            // adding keeps a single subscription when OnIsVisibleChanged has already attached it.
            if (IsVisible)
            {
                MeteredProgress.Refresh();
                OnProgressChanged();

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        /// <summary>
        /// Detaching stops refreshes for this control while it is out of the tree. The shared timer
        /// itself keeps running.
        /// </summary>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        /// <summary>
        /// Becoming visible attaches the handler and hiding detaches it. This can run alongside
        /// OnLoad, so both paths remove the handler before adding it, keeping one subscription.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Refreshing here shows the current level at once instead of waiting for the next
                // timer tick.
                MeteredProgress.Refresh();
                OnProgressChanged();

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
