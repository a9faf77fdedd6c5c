/*
 * Fills the control with its Background and draws a horizontal line for each interior entry of
 * Markers, spaced evenly over the height. The first and last entries get no line. Changing Markers
 * invalidates the visual. When Markers is null, only the background is drawn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    public class MeterScaleMarkers : Control
    {
        public static readonly DependencyProperty MarkersProperty
            = DependencyProperty.Register("Markers", typeof(string[]), typeof(MeterScaleMarkers), new PropertyMetadata(null, MarkerChanged));

        public string[] Markers
        {
            get { return (string[])GetValue(MarkersProperty); }
            set { SetValue(MarkersProperty, value); }
        }

        private static void MarkerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var meterScaleMarkers = d as MeterScaleMarkers;
            meterScaleMarkers.InvalidateControl();
        }

        void InvalidateControl()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var rect = new Rect(0, 0, ActualWidth, ActualHeight);
            Pen linePen = null;

            var pSource = PresentationSource.FromVisual(this);
            if (pSource?.CompositionTarget != null)
            {
                var transformToDevice = pSource.CompositionTarget.TransformToDevice;

                // Divides one unit by the device scale factor, so the pen is one device pixel
                // wide. At 150% scaling M11 is 1.5, which gives a thickness of about 0.667.
                var dpiCorrectionValue = 1 / transformToDevice.M11;
                linePen = new Pen(Foreground, 1d * dpiCorrectionValue);
            }
            else
            {
                linePen = new Pen(Foreground, 1d);
            }

            drawingContext.DrawRectangle(Background, null, rect);

            if (Markers == null)
            {
                return;
            }

            var halfThickness = linePen.Thickness / 2;
            var deltaH = ActualHeight / (Markers.Length - 1);

            for (var i = 0; i < Markers.Length; i++)
            {
                // Skips the ends because they fall on the control's edges. For example, 8 markers
                // over height 140 give lines at 20, 40 and so on up to 120, each offset by half
                // the pen thickness.
                if (i == 0 || i == Markers.Length - 1) continue;
                var lineTop = Math.Floor(i * deltaH) + halfThickness;
                drawingContext.DrawLine(linePen, new Point(0, lineTop), new Point(ActualWidth, lineTop));
            }
        }
    }
}
