/*
 * Draws a frequency-response style background grid: vertical lines placed on a base-10 logarithmic
 * scale from the XValues entries, horizontal lines placed linearly from the YValues entries, and
 * white text labels for entries flagged with ShowLabel. Setting GridColour, XValues or YValues
 * stores the value and requests a redraw, and OnRender rebuilds every line and label from that
 * state. Nothing is drawn until GridColour has been set. Each axis treats its first array entry as
 * the minimum and its last entry as the maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// One grid line position in axis units; ShowLabel decides whether OnRender also writes its
    /// value as text.
    /// </summary>
    public struct FreqGraphGridValue
    {
        public double Value { get; set; }
        public bool ShowLabel { get; set; }
    }

    public class FreqGraphGrid : FrameworkElement
    {
        /// <summary>
        /// Registered with plain PropertyMetadata, so changing the font does not by itself trigger
        /// a redraw.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(FreqGraphGrid), new PropertyMetadata(new FontFamily("Arial")));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(FreqGraphGrid), new PropertyMetadata(8.0));
        /// <summary>
        /// Built by the GridColour setter and null until then, which keeps OnRender from drawing
        /// anything.
        /// </summary>
        private Pen _gridColour;
        private FreqGraphGridValue[] _xValues;
        private FreqGraphGridValue[] _yValues;

        /// <summary>
        /// Initializes a new instance of the <see cref="FreqGraphGrid"/> class.
        /// </summary>
        public FreqGraphGrid()
        {
        }

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        /// <value>The font family.</value>
        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public Brush GridColour
        {
            set
            {
                // A one-unit pen, frozen so it is read-only and can be reused across renders
                // without change tracking.
                _gridColour = new Pen(value, 1);
                _gridColour.Freeze();
                InvalidateVisual();
            }
        }

        public FreqGraphGridValue[] XValues
        {
            get { return _xValues; }
            set
            {
                _xValues = value;
                InvalidateVisual();
            }
        }

        public FreqGraphGridValue[] YValues
        {
            get { return _yValues; }
            set
            {
                _yValues = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Draws the grid
        /// </summary>
        /// <param name="drawingContext">The drawing context to draw onto.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if ((_gridColour == null)) return;

            // Only the family's first typeface is used, and labels are skipped when there is none.
            var typeface = (FontFamily != null) ? FontFamily.GetTypefaces().FirstOrDefault() : null;

            // Offsetting guidelines by half the pen width snaps one-pixel lines onto device pixels
            // so they render sharp instead of blurred.
            var halfGridLineWidth = _gridColour.Thickness / 2.0f;

            // Draw the vertical guidelines and labels
            if (_xValues != null && _xValues.Length > 0)
            {
                var minimumValue = _xValues[0].Value;
                var maximumValue = _xValues[_xValues.Length - 1].Value;
                var points = new List<double>(_xValues.Length);

                var guidelines = new GuidelineSet();
                guidelines.GuidelinesY.Add(0 + halfGridLineWidth);
                guidelines.GuidelinesY.Add(ActualHeight + halfGridLineWidth);

                foreach (var x in _xValues)
                {
                    // Log-scale mapping between the first and last entries, for example with
                    // values 20, 200 and 2000 and a width of 300, log10 gives 1.301, 2.301 and
                    // 3.301, so 200 lands at 300 * 1 / 2 = 150.
                    var xPosition = ActualWidth * ((Math.Log10(x.Value)) - (Math.Log10(minimumValue))) / ((Math.Log10(maximumValue)) - (Math.Log10(minimumValue)));

                    guidelines.GuidelinesX.Add(xPosition + halfGridLineWidth);
                    points.Add(xPosition);
                }

                // The guideline set is pushed only around the line drawing and popped before the
                // labels, so text placement is not snapped.
                drawingContext.PushGuidelineSet(guidelines);
                foreach (var point in points)
                    drawingContext.DrawLine(_gridColour, new Point(point, 0), new Point(point, ActualHeight));

                drawingContext.Pop();

                if (typeface != null)
                    foreach (var x in _xValues.Where(m => m.ShowLabel))
                    {
                        var xPosition = ActualWidth * ((Math.Log10(x.Value)) - (Math.Log10(minimumValue))) / ((Math.Log10(maximumValue)) - (Math.Log10(minimumValue)));

                        // Values of 1000 and above are shown in thousands with a k suffix, so 500
                        // prints as 500 and 2000 as 2k, always in invariant culture.
                        FormattedText text = (x.Value < 1000) ? new FormattedText(x.Value.ToString("0"), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, FontSize, Brushes.White) : new FormattedText((x.Value / 1000.0).ToString("0k"), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, FontSize, Brushes.White);
                        text.TextAlignment = TextAlignment.Center;

                        // Centered under its grid line, two units below the bottom edge.
                        drawingContext.DrawText(text, new Point(xPosition, ActualHeight + 2));
                    }
            }

            // Draw the horizontal guidelines and labels
            if (_yValues != null && _yValues.Length > 0)
            {
                var minimumValue = _yValues[0].Value;
                var maximumValue = _yValues[_yValues.Length - 1].Value;
                var points = new List<double>(_yValues.Length);

                var guidelines = new GuidelineSet();
                guidelines.GuidelinesX.Add(0 + halfGridLineWidth);
                guidelines.GuidelinesX.Add(ActualWidth + halfGridLineWidth);

                foreach (var y in _yValues)
                {
                    // Linear mapping in which the first entry sits at the top, for example with
                    // values 0 to 100 and a height of 200, 50 lands at 100.
                    var yPosition = ActualHeight * (y.Value - minimumValue) / (maximumValue - minimumValue);

                    guidelines.GuidelinesY.Add(yPosition + halfGridLineWidth);
                    points.Add(yPosition);
                }

                drawingContext.PushGuidelineSet(guidelines);
                foreach (var point in points)
                    drawingContext.DrawLine(_gridColour, new Point(0, point), new Point(ActualWidth, point));

                drawingContext.Pop();

                if (typeface != null)
                    foreach (var y in _yValues.Where(m => m.ShowLabel))
                    {
                        // Raised by half the font size so the text is roughly centered on its
                        // line.
                        var yPosition = ActualHeight * (y.Value - minimumValue) / (maximumValue - minimumValue) - (FontSize / 2);

                        var text = new FormattedText(y.Value.ToString("0"), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, FontSize, Brushes.White) { TextAlignment = TextAlignment.Right };

                        // Right-aligned text ends at its origin, so this label sits just left of
                        // the grid.
                        drawingContext.DrawText(text, new Point(-2, yPosition));
                        // The same label is repeated to the right of the grid, 15 units past its
                        // edge.
                        drawingContext.DrawText(text, new Point(ActualWidth + 15, yPosition));
                    }
            }
        }
    }
}
