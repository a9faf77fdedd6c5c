/*
 * Sizes, places and colours a thumb on a panner plot from the display parameters that a
 * PannerGraphParamsCalculator publishes. Assigning ParamsCalculator moves the DisplayParamsChanged
 * subscription from the old calculator to the new one. Each event then sets Width, Height and the
 * top-left Margin, and recomputes the arrow fill and visibility. The touch, mouse-down, mouse-up
 * and mouse-move overrides have empty bodies and don't call the base, so PlotThumb's overrides of
 * these handlers never run for this thumb. PrimaryViewModel, PlotStroke and PlotStrokeWidth are
 * only stored for bindings; this code does not read them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.WpfCustomControls.PlotManipulation;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class PannerPlotThumbView : PlotThumb
    {
        #region Constructor

        public PannerPlotThumbView()
        {
            InitializeComponent();
        }


        #endregion 

        #region Properties

        /// <summary>
        /// These are looked up once from the application resources, when the type is first used.
        /// The arrow fill switches between this brush and the green one depending on whether the x
        /// spread is inverted.
        /// </summary>
        private static readonly SolidColorBrush s_redBrush = (SolidColorBrush)Application.Current.TryFindResource("RedPanArrowBrush");
        private static readonly SolidColorBrush s_greenBrush = (SolidColorBrush)Application.Current.TryFindResource("GreenPanArrowBrush");

        public static readonly DependencyProperty PrimaryViewModelProperty = DependencyProperty.Register(
            "PrimaryViewModel",
            typeof(UIFramework.Assigner.AssignerControlViewModel),
            typeof(PannerPlotThumbView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ParamsCalculatorProperty = DependencyProperty.Register(
            "ParamsCalculator",
            typeof(Converters.PannerGraphParamsCalculator),
            typeof(PannerPlotThumbView),
            new PropertyMetadata(ParamsCalculatorChangedCallBack));

        public static readonly DependencyProperty ArrowFillProperty = DependencyProperty.Register(
            "ArrowFill",
            typeof(SolidColorBrush),
            typeof(PannerPlotThumbView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ArrowVisibilityProperty = DependencyProperty.Register(
            "ArrowVisibility",
            typeof(Visibility),
            typeof(PannerPlotThumbView),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Defaults to 20 when not set; UpdateArrows uses it as the unit of its width test.
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty = DependencyProperty.Register(
            "ArrowWidth",
            typeof(double),
            typeof(PannerPlotThumbView),
            new PropertyMetadata(20.0));

        public static readonly DependencyProperty PlotStrokeWidthProperty = DependencyProperty.Register(
            "PlotStrokeWidth",
            typeof(double),
            typeof(PannerPlotThumbView),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty PlotStrokeProperty = DependencyProperty.Register(
            "PlotStroke",
            typeof(Brush),
            typeof(PannerPlotThumbView),
            new PropertyMetadata(Brushes.Transparent));


        /// <summary>
        /// False by default. While it is false, every display update sets ArrowVisibility to
        /// Hidden, even though ArrowVisibility itself starts as Visible.
        /// </summary>
        public static readonly DependencyProperty ShowArrowsProperty = DependencyProperty.Register(
            "ShowArrows",
            typeof(bool),
            typeof(PannerPlotThumbView),
            new PropertyMetadata(false));

        public UIFramework.Assigner.AssignerControlViewModel PrimaryViewModel
        {
            get { return (UIFramework.Assigner.AssignerControlViewModel)GetValue(PrimaryViewModelProperty); }
            set { SetValue(PrimaryViewModelProperty, value); }
        }

        public Converters.PannerGraphParamsCalculator ParamsCalculator
        {
            get { return (Converters.PannerGraphParamsCalculator) GetValue(ParamsCalculatorProperty); }
            set { SetValue(ParamsCalculatorProperty, value); }
        }

        public SolidColorBrush ArrowFill
        {
            get { return (SolidColorBrush) GetValue(ArrowFillProperty); }
            set { SetValue(ArrowFillProperty, value); }
        }

        public Visibility ArrowVisibility
        {
            get { return (Visibility) GetValue(ArrowVisibilityProperty); }
            set { SetValue(ArrowVisibilityProperty, value); }
        }

        public double ArrowWidth
        {
            get { return (double) GetValue(ArrowWidthProperty); }
            set { SetValue(ArrowWidthProperty, value); }
        }

        public double PlotStrokeWidth
        {
            get { return (double)GetValue(PlotStrokeWidthProperty); }
            set { SetValue(PlotStrokeWidthProperty, value); }
        }

        public Brush PlotStroke
        {
            get { return (Brush)GetValue(PlotStrokeProperty); }
            set { SetValue(PlotStrokeProperty, value); }
        }

        public bool ShowArrows
        {
            get { return (bool)GetValue(ShowArrowsProperty); }
            set { SetValue(ShowArrowsProperty, value); }
        }

        #endregion
        #region Main Functions.

        /// <summary>
        /// Uses the red brush when the x spread is inverted and the green one otherwise. Arrows are
        /// shown only when they are enabled and the thumb is wider than three arrow widths: with
        /// ArrowWidth 20, a Width of 61 shows them and a Width of 60 hides them. An unset Width is
        /// NaN, which fails the comparison and hides them. Hidden keeps the arrows' layout space,
        /// unlike Collapsed.
        /// </summary>
        private void UpdateArrows(bool xSpreadInverted)
        {
            ArrowFill = xSpreadInverted ? s_redBrush : s_greenBrush;
            if ((Width > 3 * ArrowWidth) && ShowArrows)
            {
                ArrowVisibility = Visibility.Visible;
            }
            else
            {
                ArrowVisibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Left empty without calling the base, so a touch on the thumb starts none of the
        /// inherited handling.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs args)
        {
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs args)
        {
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Static callback required by the property metadata; it forwards the change to the
        /// instance whose property changed.
        /// </summary>
        private static void ParamsCalculatorChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PannerPlotThumbView)d).OnParamsCalculatorChanged(e);
        }

        private void OnParamsCalculatorChanged(DependencyPropertyChangedEventArgs e)
        {
            // The type tests skip null, which is the OldValue on the first assignment and the
            // NewValue when the calculator is cleared.
            if (e.OldValue is Converters.PannerGraphParamsCalculator)
            {
                ((Converters.PannerGraphParamsCalculator)e.OldValue).DisplayParamsChanged -= PanDisplayParamsChanged;
            }
            // ParamsCalculator already returns e.NewValue when this callback runs, so the handler
            // is attached to the new calculator.
            if (e.NewValue is Converters.PannerGraphParamsCalculator)
            {
                // The handler is added on every assignment and is removed from the previous
                // calculator, so only the current calculator resizes this thumb.
                ParamsCalculator.DisplayParamsChanged += PanDisplayParamsChanged;
            }
        }

        /// <summary>
        /// Runs on each display-parameter update from the subscribed calculator. Event args of any
        /// other type are ignored, and size and position stay as they were.
        /// </summary>
        void PanDisplayParamsChanged(object sender, EventArgs e)
        {
            if (e is PanDisplayParamsEventArgs)
            {
                PanDisplayParamsEventArgs args = (e as PanDisplayParamsEventArgs);
                Width = args.Params.Width;
                Height = args.Params.Height;
                // Offsets the thumb left by XOffset and down by YOffset; the right and bottom
                // margins are zero.
                Margin = new System.Windows.Thickness(args.Params.XOffset, args.Params.YOffset, 0.0, 0.0);
                // Called after Width is set so that the arrow test uses the new width.
                UpdateArrows(args.Params.XSpreadInverted);
            }
        }
        #endregion
    }
}
