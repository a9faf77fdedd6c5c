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
    /// scales the actual size to fit that aspect ratio without resizing on screen.
    /// The result is a rectangle starting in the top left corner. 
    /// Useful as a clip for an image with undefined aspect ratio.
    /// </summary>
    public sealed class ClipGeometryRectangleConverter : IMultiValueConverter
    {
        public ClipGeometryRectangleConverter()
        {
        }

        private static readonly ClipGeometryRectangleConverter s_instance = new ClipGeometryRectangleConverter();
        public static ClipGeometryRectangleConverter Instance { get { return s_instance; } }

        /// <summary>
        /// Expects values in this order: width, height, actual aspect ratio, nominal aspect ratio.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 4)
            {
                GuiTrace.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClipGeometryRectangleConverter: Wrong number of input values");
                return DependencyProperty.UnsetValue;
            }

            if (!(values[0] is double) || !(values[1] is double) || !(values[2] is double) || !(values[3] is double))
            {
                // UnsetValue inputs are normal while bindings are still resolving, so only real
                // wrong types are logged.
                if (values.Any(v => v != DependencyProperty.UnsetValue && !(v is double)))
                    GuiTrace.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClipGeometryRectangleConverter: Bad input values: {0} {1} {2} {3}", values[0], values[1], values[2], values[3]);
                
                return DependencyProperty.UnsetValue;
            }

            try
            {
                var width = (double)values[0];
                var height = (double)values[1];
                var actualAspectRatio = (double)values[2];
                var nominalAspectRatio = (double)values[3];

                // A nominal ratio of zero or below would divide by zero or flip the sign, so the
                // scale falls back to 1.
                var scale = nominalAspectRatio > 0 ? actualAspectRatio / nominalAspectRatio : 1;  // don't want to go larger
                // Capping the scale at 1 keeps the clip within the element. Example: actual 4/3
                // over nominal 16/9 gives 0.75, so a width of 200 becomes 150.
                scale = Math.Min(scale, 1);

                return new Rect(0, 0, width * scale, height);
            }
            catch (Exception e)
            {
                GuiTrace.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClipGeometryRectangleConverter: Exception during conversion: {0}", e);
                return DependencyProperty.UnsetValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ClipGeometryRectangleConverter: ConvertBack not supported");
            return null;
        }
    }
}
