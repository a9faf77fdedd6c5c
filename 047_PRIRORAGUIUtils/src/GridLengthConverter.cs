/*
 * Converts between double and GridLength in either direction, choosing the result from the
 * binding's target type rather than from which method was called, so Convert simply forwards to
 * ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public class GridLengthConverter : IValueConverter
    {
        // Singleton 
        public GridLengthConverter() { }
        private static readonly GridLengthConverter s_instance = new GridLengthConverter();
        public static GridLengthConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(GridLength))
            {
                if (value is null)
                    return GridLength.Auto;

                // A double such as 150.0 becomes a 150-pixel GridLength; null or any other type
                // falls back to Auto.
                if (value is double)
                    return new GridLength((double)value);

                return GridLength.Auto;
            }

            if (targetType == typeof(double))
            {
                if (value is GridLength)
                    return ((GridLength)value).Value;

                // Anything that is not a GridLength, including a double, becomes NaN. A target
                // type other than GridLength or double yields null.
                return double.NaN;
            }

            return null;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack(value, targetType, parameter, culture);
        }

        #endregion
    }

}
