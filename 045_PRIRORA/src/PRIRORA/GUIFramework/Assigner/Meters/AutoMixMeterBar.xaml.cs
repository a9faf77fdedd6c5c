/*
 * A meter bar control that passes its WPF state (brushes, bar data, size, visibility and load
 * state) to a visual host object. The constructor creates that host and gives it the
 * hosted-visuals wrapper. Property change callbacks, layout handlers and lifecycle handlers each
 * push one piece of that state into the host. The bar collapses when it has no bar data.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class AutoMixMeterBar : MeterBarControl
    {
        /// <summary>
        /// Assigned only after InitializeComponent, so it is still null while property values set
        /// in XAML raise their change callbacks.
        /// </summary>
        private readonly AutoMixMeterBarVisualHostInterface visualHostInterface;

        public AutoMixMeterBar()
        {
            InitializeComponent();

            visualHostInterface = new AutoMixMeterBarVisualHostInterface();

            // Needs InitializeComponent to have run first, since that is what creates the wrapper
            // element from the XAML.
            visualHostInterface.InitialiseHostedVisuals(controlVisualWrapper);
        }

        public static readonly DependencyProperty BarBrushProperty =
            DependencyProperty.Register("BarBrush", typeof(Brush), typeof(AutoMixMeterBar), new PropertyMetadata
                (null, new PropertyChangedCallback(OnBarBrushPropertyChangedCallback)));

        public Brush BarBrush
        {
            get => (Brush)GetValue(BarBrushProperty);
            set => SetValue(BarBrushProperty, value);
        }

        private static void OnBarBrushPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            AutoMixMeterBar barState = (AutoMixMeterBar)d;

            // The null-conditional call skips the update while the host does not exist yet;
            // Bar_Loaded sends the current brush later. A frozen copy is sent because it cannot
            // change afterwards and can be shared across threads.
            barState.visualHostInterface?.SetMeterBarBackgroundBrush(
                (Brush)barState.BarBrush.GetAsFrozen());
        }

        public static readonly DependencyProperty DisplayTypeProperty =
            DependencyProperty.Register("DisplayType", typeof(MeterDisplayType), typeof(AutoMixMeterBar), new PropertyMetadata(MeterDisplayType.PathAutoMix));

        public MeterDisplayType DisplayType
        {
            get => (MeterDisplayType)GetValue(DisplayTypeProperty);
            set => SetValue(DisplayTypeProperty, value);
        }

        /// <summary>
        /// The callback fires only when a different list is assigned; adding or removing items in
        /// the same list does not raise it.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<MeterFormatConverter.SingleMeterBarInfo>), typeof(AutoMixMeterBar), new PropertyMetadata
                (new PropertyChangedCallback((d, e) => ((AutoMixMeterBar)d).UpdateMeterBarInfo())));

        private void UpdateMeterBarInfo()
        {
            // A null or empty list hides the bar and leaves the host's earlier bar data untouched.
            if (SingleMeterBars == null || SingleMeterBars.Count == 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }

                // The host gets an array copy, and the bar becomes visible only after its data is
                // in place.
                visualHostInterface.SetMeterBarInfo(SingleMeterBars.ToArray());
                Visibility = Visibility.Visible;
        }


        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get => (List<MeterFormatConverter.SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty);
            set => SetValue(SingleMeterBarsProperty, value);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Uses the laid-out width and height so the host draws at the bar's actual size.
            visualHostInterface.SetMeterDimensions(ActualWidth, ActualHeight);
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) => visualHostInterface.SetIsVisible(IsVisible);

        private void Bar_Loaded(object sender, RoutedEventArgs e)
        {
            visualHostInterface.SetIsLoaded(IsLoaded);
            // On load the host receives frozen copies of both the mask brush and the bar brush,
            // covering brush values set before the host existed.
            visualHostInterface.SetBarMaskBrush((Brush)BackgroundBrush.GetAsFrozen());
            visualHostInterface.SetMeterBarBackgroundBrush((Brush)BarBrush.GetAsFrozen());
        }

        /// <summary>
        /// Passes the current IsLoaded value, as Bar_Loaded does, so the host tracks whether the
        /// bar is loaded.
        /// </summary>
        private void Bar_Unloaded(object sender, RoutedEventArgs e) => visualHostInterface.SetIsLoaded(IsLoaded);
    }
}
