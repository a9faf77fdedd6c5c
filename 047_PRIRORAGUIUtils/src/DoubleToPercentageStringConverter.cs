/*
 * Formats a boxed double as the text of its PercentDisplayString result followed by a percent
 * sign, for one-way display bindings; a shared instance is exposed through Instance.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using PRIRORA.DisplayUtils.DisplayStrings;

namespace PRIRORA.GUIUtils
{	
    public class DoubleToPercentageStringConverter : IValueConverter
    {
        public DoubleToPercentageStringConverter()
        {
        }

        private static readonly DoubleToPercentageStringConverter s_instance = new DoubleToPercentageStringConverter();
        public static DoubleToPercentageStringConverter Instance { get { return s_instance; } }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double passes; an int or a numeric string yields UnsetValue, so the
            // binding falls back to its fallback value.
            if (value is double)
            {
                double percentageAsDouble = (double)value;
                return (percentageAsDouble.PercentDisplayString().Value + "%");
            }
            else
                return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
