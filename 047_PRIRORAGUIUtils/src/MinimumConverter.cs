/*
 * Returns the smaller of the first two double values of a multi-binding and exposes one shared
 * instance through Instance. Input errors are logged through GuiTrace and yield UnsetValue, and
 * back conversion only logs and returns null.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class MinimumConverter : IMultiValueConverter
    {
        // Singleton 
        public MinimumConverter() { }
        private static readonly MinimumConverter s_instance = new MinimumConverter();
        public static MinimumConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (values.Length < 1)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "MinimumConverter: No value input to this converter");
                return DependencyProperty.UnsetValue;
            }

            if (values.Length < 2)
            {
                // A single value is handed back as is, with no type check, so a non-double passes
                // through.
                return values[0];
            }

            // Both values must be boxed doubles; an int such as 80 fails this test and is reported
            // as an error.
            if (values[0] is double && values[1] is double)
            {
                // For example, 120.0 and 80.0 give 80.0; any values after the second are ignored.
                return Math.Min((double)values[0], (double)values[1]);
            }

            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "MinimumConverter: Cannot find the minimum of non-double values");
            return DependencyProperty.UnsetValue;
        }//Convert

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "MinimumConverter: ConvertBack not supported");
            return null;
        }//ConvertBack

        #endregion
    }
}
