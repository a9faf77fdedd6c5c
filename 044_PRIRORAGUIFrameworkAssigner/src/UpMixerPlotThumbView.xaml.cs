/*
 * Sizes and positions a plot thumb from display parameters published by an
 * UpMixerGraphParamsCalculator, and decides whether its arrows show. The calculator arrives
 * through a dependency property. Its change callback moves the DisplayParamsChanged handler from
 * the old calculator to the new one, so only the current calculator drives the thumb. On each
 * event carrying PanDisplayParamsEventArgs, the thumb takes its width, height and top-left offset,
 * then recomputes arrow fill and visibility. ArrowWidth and ShowArrows have no change callbacks,
 * so a change to either takes effect only at the next parameters event.
 */
using System.Windows;
using System.Windows.Media;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls.PlotManipulation;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for UpMixerPlotThumbView.xaml
    /// </summary>
    public partial class UpMixerPlotThumbView : PlotThumb
    {
        public UpMixerPlotThumbView()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Plain dependency properties with no callbacks; this class's code does not read them.
        /// </summary>
        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return (LedSwitchAssignerControlViewModel)GetValue(SelectViewModelProperty); }
            set { SetValue(SelectViewModelProperty, value); }
        }

        public static readonly DependencyProperty SelectViewModelProperty =
            DependencyProperty.Register(
                nameof(SelectViewModel),
                typeof(LedSwitchAssignerControlViewModel),
                typeof(UpMixerPlotThumbView),
                new PropertyMetadata());

        public AssignerControlViewModel PrimaryViewModel
        {
            get { return (AssignerControlViewModel)GetValue(PrimaryViewModelProperty); }
            set { SetValue(PrimaryViewModelProperty, value); }
        }

        public static readonly DependencyProperty PrimaryViewModelProperty =
            DependencyProperty.Register(
                nameof(PrimaryViewModel),
                typeof(AssignerControlViewModel),
                typeof(UpMixerPlotThumbView),
                new PropertyMetadata());

        /// <summary>
        /// Looked up once, when the type's static fields are initialized. If the key is missing,
        /// TryFindResource returns null and the cast keeps it null.
        /// </summary>
        private static readonly SolidColorBrush s_redBrush =
            (SolidColorBrush)Application.Current.TryFindResource("RedPanArrowBrush");

        private static readonly SolidColorBrush s_greenBrush =
            (SolidColorBrush)Application.Current.TryFindResource("GreenPanArrowBrush");

        /// <summary>
        /// UpdateArrows overwrites this on every parameters event, replacing any value set from
        /// outside.
        /// </summary>
        public SolidColorBrush ArrowFill
        {
            get { return (SolidColorBrush)GetValue(ArrowFillProperty); }
            set { SetValue(ArrowFillProperty, value); }
        }

        public static readonly DependencyProperty ArrowFillProperty =
            DependencyProperty.Register(nameof(ArrowFill), typeof(SolidColorBrush), typeof(UpMixerPlotThumbView),
                    new PropertyMetadata(null));

        public Visibility ArrowVisibility
        {
            get { return (Visibility)GetValue(ArrowVisibilityProperty); }
            set { SetValue(ArrowVisibilityProperty, value); }
        }

        /// <summary>
        /// Stays Visible by default until the first parameters event recomputes it, whatever
        /// ShowArrows is.
        /// </summary>
        public static readonly DependencyProperty ArrowVisibilityProperty =
            DependencyProperty.Register(nameof(ArrowVisibility), typeof(Visibility), typeof(UpMixerPlotThumbView),
                    new PropertyMetadata(Visibility.Visible));

        public double ArrowWidth
        {
            get { return (double)GetValue(ArrowWidthProperty); }
            set { SetValue(ArrowWidthProperty, value); }
        }

        /// <summary>
        /// With the default of 20, arrows can show only once the thumb is wider than 60.
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty =
            DependencyProperty.Register(nameof(ArrowWidth), typeof(double), typeof(UpMixerPlotThumbView), new PropertyMetadata(20.0));

        public UpMixerGraphParamsCalculator ParamsCalculator
        {
            get { return (UpMixerGraphParamsCalculator)GetValue(ParamsCalculatorProperty); }
            set { SetValue(ParamsCalculatorProperty, value); }
        }

        /// <summary>
        /// The callback fires for the first assignment too, so setting the calculator once is
        /// enough to start receiving size updates.
        /// </summary>
        public static readonly DependencyProperty ParamsCalculatorProperty =
            DependencyProperty.Register(nameof(ParamsCalculator), typeof(UpMixerGraphParamsCalculator),
                    typeof(UpMixerPlotThumbView), new PropertyMetadata((d, e) => ((UpMixerPlotThumbView)d).OnParamsCalculatorChanged(e)));

        public double PlotStrokeWidth
        {
            get { return (double)GetValue(PlotStrokeWidthProperty); }
            set { SetValue(PlotStrokeWidthProperty, value); }
        }

        public static readonly DependencyProperty PlotStrokeWidthProperty =
            DependencyProperty.Register(nameof(PlotStrokeWidth), typeof(double), typeof(UpMixerPlotThumbView),
                    new PropertyMetadata(0.0));

        public Brush PlotStroke
        {
            get { return (Brush)GetValue(PlotStrokeProperty); }
            set { SetValue(PlotStrokeProperty, value); }
        }

        public static readonly DependencyProperty PlotStrokeProperty =
            DependencyProperty.Register(nameof(PlotStroke), typeof(Brush), typeof(UpMixerPlotThumbView),
                    new PropertyMetadata(Brushes.Transparent));

        public bool ShowArrows
        {
            get { return (bool)GetValue(ShowArrowsProperty); }
            set { SetValue(ShowArrowsProperty, value); }
        }

        public static readonly DependencyProperty ShowArrowsProperty =
            DependencyProperty.Register(nameof(ShowArrows), typeof(bool), typeof(UpMixerPlotThumbView),
                    new PropertyMetadata(false));
        
        /// <summary>
        /// Detaches from the previous calculator and attaches to the new one.
        /// </summary>
        private void OnParamsCalculatorChanged(DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old calculator stops a replaced calculator from still resizing
            // this thumb.
            if (e.OldValue is UpMixerGraphParamsCalculator oldCalculator)
            {
                oldCalculator.DisplayParamsChanged -= this.PanDisplayParamsChanged;
            }
            if (e.NewValue is UpMixerGraphParamsCalculator)
            {
                // Inside the callback, ParamsCalculator already returns the new value, so this
                // attaches to e.NewValue.
                this.ParamsCalculator.DisplayParamsChanged += this.PanDisplayParamsChanged;
            }
        }

        private void PanDisplayParamsChanged(object sender, System.EventArgs e)
        {
            // Events whose arguments are not PanDisplayParamsEventArgs are ignored and leave size
            // and arrows unchanged.
            if (e is PanDisplayParamsEventArgs args)
            {
                this.Width = args.Params.Width;
                this.Height = args.Params.Height;
                // Only left and top are offset, so the thumb is placed by its top-left corner
                // relative to its container's origin.
                this.Margin = new Thickness(args.Params.XOffset, args.Params.YOffset, 0, 0);
                // Must follow the Width assignment, because the arrow test reads Width.
                this.UpdateArrows();
            }
        }

        private void UpdateArrows()
        {
            this.ArrowFill = s_greenBrush;

            // Strictly greater than three arrow widths. With ArrowWidth 20, a width of 70 shows
            // arrows if ShowArrows is true, while a width of exactly 60 hides them. Hidden keeps
            // the arrows' layout space, unlike Collapsed.
            if (this.Width > 3 * this.ArrowWidth && ShowArrows)
            {
                this.ArrowVisibility = Visibility.Visible;
            }
            else
            {
                this.ArrowVisibility = Visibility.Hidden;
            }
        }
    }
}
