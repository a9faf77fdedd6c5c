using System;
using System.Windows.Data;
using GUIUtils;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Returns the absolute value in the same numeric type. Null gives null, and any other type
    /// gives UnsetValue.
    /// </summary>
    public sealed class AbsConverter : IValueConverter
    {
        private static AbsConverter _instance = new AbsConverter();
        public static AbsConverter Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Modifies the source data before passing it to the target for display in the UI.
        /// </summary>
        /// <param name="value">
        /// The value that the binding target produces.
        /// </param>
        /// <param name="targetType">
        /// The type of the binding target property.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// A return value of System.Windows.DependencyProperty.UnsetValue indicates that
        /// the converter did not produce a value, and that the binding will use the System.Windows.Data.BindingBase.FallbackValue
        /// if it is available, or else will use the default value.
        /// A return value of System.Windows.Data.Binding.DoNothing indicates that the
        /// binding does not transfer the value or use the System.Windows.Data.BindingBase.FallbackValue or
        /// the default value.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // The exact runtime type is compared, so boxed values convert while unsigned and other
            // types fall through to the error.
            var type = value.GetType();
            if (type == typeof(float)) { return System.Math.Abs((float)value); }
            if (type == typeof(double)) { return System.Math.Abs((double)value); }
            if (type == typeof(decimal)) { return System.Math.Abs((decimal)value); }
            // Math.Abs throws OverflowException for the minimum value of a signed integer type,
            // such as -128 for sbyte; nothing here catches it, so the binding sees the exception.
            if (type == typeof(sbyte)) { return System.Math.Abs((sbyte)value); }
            if (type == typeof(short)) { return System.Math.Abs((short)value); }
            if (type == typeof(int)) { return System.Math.Abs((int)value); }
            if (type == typeof(long)) { return System.Math.Abs((long)value); }

            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "AbsConverter: Cannot perform Math.Abs() conversion on supplied value");
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "AbsConverter: Reversal of Math.Abs() is not valid");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
