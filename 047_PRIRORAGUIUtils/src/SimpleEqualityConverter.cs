/*
 * Tests the bound value for equality with the converter parameter and returns true or false, for
 * one-way bindings.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class SimpleEqualityConverter : IValueConverter
    {
        // Singleton
        public SimpleEqualityConverter() { }
        public static SimpleEqualityConverter Instance { get; } = new SimpleEqualityConverter();

        #region IValueConverter Members

        /// <summary>
        /// Equals depends on the value's type. A parameter written as plain text in XAML arrives as
        /// a string, so it matches a bound string but not a bound int or enum with the same text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
            {
                // Null equals only null; a null parameter with a non-null value falls through to
                // Equals below and gives false.
                return parameter is null;
            }

            // If values are not null, fall back to value.Equals(), which should be
            // automatically evaluated to true or false.
            return value.Equals(parameter);
        }//Convert

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "SimpleEqualityConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
        #endregion
    }
}
