/*
 * A needle-style meter that rotates two transforms between a minimum and a maximum angle according
 * to a metered signal level. The first entry of SignalSourceInfo feeds a MeteredValue that
 * converts linear slot values to dB, and assigning a new list resets that value and redraws. One
 * static dispatcher timer, shared by all needles and not created in design mode, ticks every 8 ms.
 * Each instance attaches its Refresh handler on load and when it becomes visible, and detaches it
 * on unload or when hidden.
 */
namespace PRIRORA.GUIFramework.Assigner.Meters
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using static DisplayUtils.MeterFormatConverter;
    using MeterSlotsLib;
    using UtilsLib.Platform;

    public partial class MeterNeedle : MeterBarControl
    {
        public static readonly DependencyProperty MeterTableMaxAngleProperty = DependencyProperty.Register("MeterTableMaxAngle", typeof(double), typeof(MeterNeedle), new PropertyMetadata(45.0));

        public static readonly DependencyProperty MeterTableMinAngleProperty = DependencyProperty.Register("MeterTableMinAngle", typeof(double), typeof(MeterNeedle), new PropertyMetadata(-45.0));

        /// <summary>
        /// The callback only runs when the property value is replaced, so mutating the existing
        /// list in place does not rebind the needle.
        /// </summary>
        public static readonly DependencyProperty SignalSourceInfoProperty = DependencyProperty.Register("SignalSourceInfo", typeof(List<SingleMeterBarInfo>), typeof(MeterNeedle), new PropertyMetadata(null, (d, e) =>
        {
            var meterNeedle = (MeterNeedle)d;
            meterNeedle.UpdateSignalSource();
        })
        );

        public static readonly DependencyProperty NeedleBrushProperty = DependencyProperty.Register("NeedleBrush", typeof(Brush), typeof(MeterNeedle), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ScaleTypeProperty = DependencyProperty.Register("ScaleType", typeof(MeterDisplayType), typeof(MeterNeedle));

        /// <summary>
        /// This stays null in design mode, which is why every use of it checks for null first.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer;

        protected readonly MeteredValue m_signalLevel;

        static MeterNeedle()
        {
            if (!ProcessUtil.IsInDesignMode)
            {
                // The timer is enabled at creation with Send priority, so it keeps ticking whether
                // or not any needle is subscribed.
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = TimeSpan.FromMilliseconds(8), IsEnabled = true };
            }
        }

        [SuppressMessage("nVerifier", "ConstructorVirtualCallWarning:Virtual member call in constructor", Justification = "Working out how to kill this off")]
        public MeterNeedle()
        {
            InitializeComponent();

            m_signalLevel = new MeteredValue()
            {
                ConversionMethod = MeteredValue.SlotValueConversionMethod.LinearToDb
            };

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            IsVisibleChanged += OnIsVisibleChanged;

            NeedleCanvas.SizeChanged += (sender, e) =>
            {
                double containerHeight = NeedleCanvas.ActualHeight;
                double containerWidth = NeedleCanvas.ActualWidth;
                AdjustNeedleSize(containerHeight, containerWidth);
            };

            // The needle rests at the minimum angle until a source with meter info is assigned.
            Needle_Rotate.Angle = MeterTableMinAngle;
            Needle_BaseRotate.Angle = MeterTableMinAngle;
        }

        public double MeterTableMaxAngle
        {
            get { return (double)GetValue(MeterTableMaxAngleProperty); }
            set { SetValue(MeterTableMaxAngleProperty, value); }
        }

        public double MeterTableMinAngle
        {
            get { return (double)GetValue(MeterTableMinAngleProperty); }
            set { SetValue(MeterTableMinAngleProperty, value); }
        }

        /// <summary>
        /// Provide a few pieces of meter configuration info to put in the correct form for the meter visual bits.
        /// </summary>
        public List<SingleMeterBarInfo> SignalSourceInfo
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SignalSourceInfoProperty); }
            set { SetValue(SignalSourceInfoProperty, value); }
        }

        public Brush NeedleBrush
        {
            get { return (Brush)GetValue(NeedleBrushProperty); }
            set { SetValue(NeedleBrushProperty, value); }
        }

        public MeterDisplayType ScaleType
        {
            get { return (MeterDisplayType)GetValue(ScaleTypeProperty); }
            set { SetValue(ScaleTypeProperty, value); }
        }

        /// <summary>
        /// Both rectangles hang from the canvas centre with half the container's height, so the
        /// rotation centre (0, h/2) is their bottom-left corner. For a 200-high canvas, each
        /// rectangle is 100 high and pivots at local y 100.
        /// </summary>
        protected virtual void AdjustNeedleSize(double containerHeight, double containerWidth)
        {
            NeedleRectangle.SetValue(Canvas.LeftProperty, containerWidth / 2);
            NeedleRectangle.SetValue(Canvas.TopProperty, containerHeight / 2);
            Needle_HolderRectangle.SetValue(Canvas.LeftProperty, containerWidth / 2);
            Needle_HolderRectangle.SetValue(Canvas.TopProperty, containerHeight / 2);
            Needle_HolderRectangle.Height = NeedleRectangle.Height = containerHeight / 2;
            Needle_Rotate.CenterY = Needle_BaseRotate.CenterY = containerHeight / 2;
            Needle_Rotate.CenterX = Needle_BaseRotate.CenterX = 0;
        }

        protected virtual void UpdateAngle()
        {
            if (m_signalLevel.MeterInfo != null)
            {
                // The fill fraction maps linearly onto the angle range; with the default limits, a
                // fill of 0.5 gives -45 + 0.5 × 90 = 0 degrees. Without MeterInfo the needle keeps
                // its previous angle.
                Needle_Rotate.Angle = MeterTableMinAngle + (MeterTableScale.GetMeterFill(m_signalLevel.Value, ScaleType) * (MeterTableMaxAngle - MeterTableMinAngle));
                Needle_BaseRotate.Angle = MeterTableMinAngle + (MeterTableScale.GetMeterFill(m_signalLevel.Value, ScaleType) * (MeterTableMaxAngle - MeterTableMinAngle));
            }
        }

        private void Refresh(object sender, EventArgs e)
        {
            // Hidden needles skip the work, because OnLoaded subscribes even when the control is
            // not visible.
            if (IsVisible)
            {
                m_signalLevel.Refresh();
                UpdateAngle();
            }
        }

        private void UpdateSignalSource()
        {
            var sources = SignalSourceInfo;

            // A null or empty list yields null meter info, after which UpdateAngle does nothing.
            SingleMeterBarInfo meterBarInfo = (sources != null && sources.Count > 0) ? sources[0] : null;
            m_signalLevel.MeterInfo = meterBarInfo;
            // Resetting before the redraw keeps the needle from showing a level carried over from
            // the previous source.
            m_signalLevel.Reset();
            UpdateAngle();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_signalLevel.Refresh();
            UpdateAngle();

            if (s_refreshTimer != null)
            {
                // This'll check to see if it's already subscribed.
                s_refreshTimer.Tick -= Refresh;
                // The removal before the add makes repeated Loaded events leave exactly one
                // handler, since removing a handler that is not attached has no effect.
                s_refreshTimer.Tick += Refresh;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= Refresh;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                // Detaching first, then attaching only when visible, keeps the handler count at
                // zero or one however often visibility toggles.
                s_refreshTimer.Tick -= Refresh;
                if (IsVisible)
                {
                    s_refreshTimer.Tick += Refresh;
                }
            }
        }
    }
}
