/*
 * A meter view that draws a gate traffic light by handing its settings to a hosted renderer
 * object. The TrafficLightStyle property chooses the level model that drives the lights, and the
 * first entry of SingleMeterBars supplies the signal. Size changes push frozen brushes, the actual
 * size and the orientation to the renderer. The load, unload and visibility events let the
 * renderer refresh only while the control is both loaded and visible.
 */
using System;
using System.Windows;
using System.Windows.Media;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class TrafficLightMeter : MeterView
    {
        /// <summary>
        /// One renderer per control; it is attached to m_visualHost in the constructor and receives
        /// every later setting.
        /// </summary>
        private readonly TrafficLightMeterVisualHostInterface m_renderer = new TrafficLightMeterVisualHostInterface();
        private GateTrafficLightMeterStyle? m_trafficLightStyle;

        /// <summary>
        /// instantiate new TrafficLightMeter object
        /// </summary>
        public TrafficLightMeter()
        {
            this.InitializeComponent();

            // Must follow InitializeComponent, which creates the named m_visualHost element from
            // the XAML.
            m_renderer.InitialiseHostedVisuals(this.m_visualHost);

            // Both events share one handler because it reads the current IsVisible and IsLoaded
            // values rather than which event fired.
            this.Loaded += OnLoadorUnload;
            this.Unloaded += OnLoadorUnload;
            this.IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// No change callback is registered, so a new brush reaches the renderer only on the next
        /// render-size change.
        /// </summary>
        public static readonly DependencyProperty OpenBrushProperty =
            DependencyProperty.Register("OpenBrush", typeof(Brush), typeof(TrafficLightMeter), new PropertyMetadata(null));

        public static readonly DependencyProperty TransitionBrushProperty =
            DependencyProperty.Register("TransitionBrush", typeof(Brush), typeof(TrafficLightMeter), new PropertyMetadata(null));

        public static readonly DependencyProperty ClosedBrushProperty =
            DependencyProperty.Register("ClosedBrush", typeof(Brush), typeof(TrafficLightMeter), new PropertyMetadata(null));

        /// <summary>
        /// The gate traffic light style to be used in the current instance
        /// </summary>
        public GateTrafficLightMeterStyle? TrafficLightStyle
        {
            get { return m_trafficLightStyle; }
            set
            {
                // Assigning the current value again does nothing, so the existing level model is
                // kept.
                if (m_trafficLightStyle != value)
                {
                    m_trafficLightStyle = value;

                    // Stays null when the style is cleared or matches neither case below, and that
                    // null is still passed to the renderer.
                    IMeteredGateTrafficLightLevel trafficLightLevel = null;

                    if (m_trafficLightStyle.HasValue)
                    {
                        if (m_trafficLightStyle.Value == GateTrafficLightMeterStyle.Drawmer)
                        {
                            trafficLightLevel = new MeteredDrawmerGateTrafficLightLevel();
                        }
                        else if (m_trafficLightStyle.Value == GateTrafficLightMeterStyle.CSeries)
                        {
                            trafficLightLevel = new MeteredCSeriesGateTrafficLightLevel();
                        }
                    }

                    m_renderer.SetMeteredTrafficLightLevel(trafficLightLevel);
                }
            }
        }

        public Brush OpenBrush
        {
            get
            {
                return (Brush)this.GetValue(OpenBrushProperty);
            }

            set
            {
                this.SetValue(OpenBrushProperty, value);
            }
        }

        public Brush TransitionBrush
        {
            get
            {
                return (Brush)this.GetValue(TransitionBrushProperty);
            }

            set
            {
                this.SetValue(TransitionBrushProperty, value);
            }
        }

        public Brush ClosedBrush
        {
            get
            {
                return (Brush)this.GetValue(ClosedBrushProperty);
            }

            set
            {
                this.SetValue(ClosedBrushProperty, value);
            }
        }

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            // Collapses the meter when no style is set or no bar is supplied; for example, with
            // two bars only index 0 is shown.
            if (!m_trafficLightStyle.HasValue || SingleMeterBars == null || SingleMeterBars.Count < 1)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_renderer.SetMeterBarInfo(SingleMeterBars[0]);
                this.Visibility = Visibility.Visible;
            }
        }

        protected override void OnMeterOrientationPropertyChanged()
        {
            m_renderer.SetOrientation(MeterOrientation);
        }

        protected override void OnMeterInPropertyChanged()
        {
            m_renderer.SetMeterIn(MeterIn);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Brushes are passed as frozen copies in closed, transition, open order, which differs
            // from the order the properties are declared in.
            m_renderer.SetTrafficLightBrushes(
                this.ClosedBrush.GetAsFrozen() as Brush, 
                this.TransitionBrush.GetAsFrozen() as Brush, 
                this.OpenBrush.GetAsFrozen() as Brush);

            // Orientation is sent again after the new dimensions so the renderer lays out with
            // both values current.
            m_renderer.SetRenderDimensions(ActualWidth, ActualHeight);
            m_renderer.SetOrientation(MeterOrientation);
        }

        private void OnLoadorUnload(object sender, RoutedEventArgs e)
        {
            // Refresh runs only while the control is both visible and loaded, so an unloaded but
            // visible meter stops updating.
            m_renderer.SetRefreshEnabled(IsVisible && IsLoaded);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_renderer.SetRefreshEnabled(IsVisible && IsLoaded);
        }
    }
}
