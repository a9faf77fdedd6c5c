/*
 * Reports whether the bound value is an instance of the Type given as the converter parameter;
 * back conversion returns UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    [ValueConversion(typeof(object), typeof(bool))]
    public sealed class ObjectIsOfTypeConverter : IValueConverter
    {
        // Singleton
        public ObjectIsOfTypeConverter() { }
        public static ObjectIsOfTypeConverter Instance { get; } = new ObjectIsOfTypeConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var typeCompareTo = parameter as Type;

            // Derived types and interfaces match, a null value never matches, and a parameter that
            // is not a Type gives false.
            return typeCompareTo != null && typeCompareTo.IsInstanceOfType(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
