using System;
using System.Windows.Data;
using GUIUtils;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Adds two bytes; both value and parameter must already be boxed bytes.
    /// </summary>
    public sealed class ByteAdditionConverter : IValueConverter
    {
        private static ByteAdditionConverter _instance = new ByteAdditionConverter();
        public static ByteAdditionConverter Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Modifies the source byte value by adding the byte offset specified in parameter.
        /// </summary>
        /// <param name="value">
        /// The original byte value.
        /// </param>
        /// <param name="targetType">
        /// The type of the binding target property.  This should be byte type.
        /// </param>
        /// <param name="parameter">
        /// The byte offset to add.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// The sum as a byte, or System.Windows.DependencyProperty.UnsetValue if inputs were invalid.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "ByteAdditionConverter.Convert: value must be non-null");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // A string parameter from XAML such as "1" fails this check and gives UnsetValue
            // without logging.
            if (value is byte && parameter is byte)
            {
                // Byte addition wraps around in the default unchecked context; for example, 250 +
                // 10 gives 4.
                return (byte)((byte)value + (byte)parameter);
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// This method is not supported and always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "ByteAdditionConverter: ConvertBack not supported");
            return null;
        }
    }
}
