using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Linq;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Given an actual size, a nominal aspect ratio and an actual aspect ratio,
    /// calculates horizontal substring of the actual size that is outside the
    /// the width implied by the aspect ratios.
    /// The result is a rectangle starting in the top left corner.
    /// It can be used as a clip for an image with undefined aspect ratio.
    /// </summary>
    public sealed class ClipGeometryRectangleInverseConverter : IMultiValueConverter
    {
        public ClipGeometryRectangleInverseConverter()
        {
        }

        private static readonly ClipGeometryRectangleInverseConverter s_instance = new ClipGeometryRectangleInverseConverter();
        public static ClipGeometryRectangleInverseConverter Instance { get { return s_instance; } }

        /// <summary>
        /// Takes the same four inputs in the same order as ClipGeometryRectangleConverter and
        /// returns the part to the right of that converter's rectangle.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 4)
            {
                GuiTrace.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClipGeometryRectangleInverseConverter: Wrong number of input values");
                return DependencyProperty.UnsetValue;
            }

            if (!(values[0] is double) || !(values[1] is double) || !(values[2] is double) || !(values[3] is double))
            {
                if (values.Any(v => v != DependencyProperty.UnsetValue && !(v is double)))
                    GuiTrace.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClipGeometryRectangleInverseConverter: Bad input values: {0} {1} {2} {3}", values[0], values[1], values[2], values[3]);

                return DependencyProperty.UnsetValue;
            }

            try
            {
                var width = (double)values[0];
                var height = (double)values[1];
                var actualAspectRatio = (double)values[2];
                var nominalAspectRatio = (double)values[3];

                // The scale must be worked out exactly as in ClipGeometryRectangleConverter, or
                // the two rectangles will no longer meet edge to edge.
                var scale = nominalAspectRatio > 0 ? actualAspectRatio / nominalAspectRatio : 1;  // don't want to go larger
                scale = Math.Min(scale, 1);

                // Example: width 200 and scale 0.75 give a rectangle from x=150 with width 50.
                // When the scale is 1 the width is zero.
                return new Rect(width * scale, 0, width * (1 - scale), height);
            }
            catch (Exception e)
            {
                GuiTrace.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClipGeometryRectangleInverseConverter: Exception during conversion: {0}", e);
                return DependencyProperty.UnsetValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClipGeometryRectangleInverseConverter: ConvertBack not supported");
            return null;
        }
    }
}
