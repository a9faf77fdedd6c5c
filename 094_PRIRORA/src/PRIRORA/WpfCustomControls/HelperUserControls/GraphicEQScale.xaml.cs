/*
 * Draws a vertical column of numeric labels in steps of 3, with 0 at the centre, positive values
 * above it and negative values below, all centred horizontally. Changing ScaleRange invalidates
 * the control, and OnRender rebuilds every label from the current size and font.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls.HelperUserControls
{
    public partial class GraphicEQScale : UserControl
    {
        public GraphicEQScale()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to 12. The callback only forces a redraw, so OnRender reads the new value on
        /// its next pass.
        /// </summary>
        public static readonly DependencyProperty ScaleRangeProperty = DependencyProperty.Register(nameof(ScaleRange), typeof(int), typeof(GraphicEQScale), new PropertyMetadata(12, new PropertyChangedCallback(OnScaleRangePropertyChanged)));

        private static void OnScaleRangePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((GraphicEQScale)source).InvalidateVisual();
        }

        public int ScaleRange
        {
            get { return (int)GetValue(ScaleRangeProperty); }
            set { SetValue(ScaleRangeProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Integer division gives the label count per side. The default 12 gives 4 (±3, ±6, ±9,
            // ±12). Any value below 3 gives 0 or less, so the loop never runs and only "0" is
            // drawn.
            int points = this.ScaleRange / 3;
            double halfFontSize = this.FontSize / 2.0d;
            double centerX = this.ActualWidth / 2.0d;
            double centerY = this.ActualHeight / 2.0d;
            // Each half of the height is split into `points` steps. For example, a height of 200
            // with 4 points gives 25 per step, so "12" sits 100 above the centre, at the top edge.
            double stepHeight = this.ActualHeight / (2 * points);

            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            FormattedText textLabel = new FormattedText("0", System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily.Source), this.FontSize, Foreground, pixelsPerDip)
            {
                TextAlignment = TextAlignment.Center
            };
            // Centre alignment makes centerX the middle of the text, and subtracting half the font
            // size roughly centres the line vertically on centerY.
            drawingContext.DrawText(textLabel, new Point(centerX, centerY - halfFontSize));

            for (int i = 1; i <= points; i++)
            {
                // Moving down in WPF increases y, so the negative labels go below the centre.
                double y = centerY + i * stepHeight - halfFontSize;
                textLabel = new FormattedText((-i * 3).ToString(), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily.Source), this.FontSize, Foreground, pixelsPerDip)
                {
                    TextAlignment = TextAlignment.Center
                };
                drawingContext.DrawText(textLabel, new Point(centerX, y));

                y = centerY - i * stepHeight - halfFontSize;
                textLabel = new FormattedText((i * 3).ToString(), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily.Source), this.FontSize, Foreground, pixelsPerDip)
                {
                    TextAlignment = TextAlignment.Center
                };
                drawingContext.DrawText(textLabel, new Point(centerX, y));
            }

        }
    }
}
