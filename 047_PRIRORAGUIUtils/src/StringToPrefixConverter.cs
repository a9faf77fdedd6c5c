/*
 * Cuts a string down to its first N characters, with N taken from the converter parameter. The
 * string is returned unchanged whenever N is missing, unreadable or larger than its length.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter to select the first N number of characters from a string
    /// Eg. "9600" -> "96"
    /// </summary>
    public sealed class StringToPrefixConverter : IValueConverter
    {
        // Singleton 
        public StringToPrefixConverter() { }
        private static readonly StringToPrefixConverter s_instance = new StringToPrefixConverter();
        public static StringToPrefixConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string text)
            {
                if (text.Length == 0 || parameter is null)
                {
                    return text;
                }
                else
                {
                    // The parameter is read through ToString, so both an int and a string such as
                    // "2" work; for "9600" and "2" the result is "96".
                    if (!int.TryParse(parameter.ToString(), out var length))
                    {
                        return text;
                    }

                    // Equal length is not caught here, and Substring then gives the whole string.
                    if (length > text.Length)
                    {
                        return text;
                    }

                    text = text.Substring(0, length);
                    return text;
                }
            }
            // A value that is not a string, null included, gives null with nothing logged, unlike
            // the UnsetValue used for back conversion.
            return null;
        }//Convert

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "StringToPrefixConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }//ConvertBack
        #endregion
    }//StringToPrefixConverter
}
