/*
 * Makes an element Visible when the first two values of a multi-binding are equal and Collapsed
 * otherwise, and exposes one shared instance through Instance. Fewer than two values are logged
 * through GuiTrace, while a null among the first two returns UnsetValue without logging.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class EqualityToVisibilityConverter : IMultiValueConverter
    {
        // Singleton
        public EqualityToVisibilityConverter() { }
        private static readonly EqualityToVisibilityConverter s_instance = new EqualityToVisibilityConverter();
        public static EqualityToVisibilityConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 2)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "EqualityToVisibilityConverter: Must have 2 values to compare.");
                return DependencyProperty.UnsetValue;
            }
            if (values[0] is null || values[1] is null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Uses the first value's Equals, so the types must match: a boxed int 5 against a
            // double 5.0 gives Collapsed. Values after the second are ignored.
            return values[0].Equals(values[1]) ? Visibility.Visible : Visibility.Collapsed;
        }//Convert

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "EqualityToVisibilityConverter: ConvertBack not supported");
            // Back conversion is only logged, and null is returned in place of an array.
            return null;
        }//ConvertBack

        #endregion
    }//EqualityToVisibilityConverter
}//PRIRORA.GUIUtils
