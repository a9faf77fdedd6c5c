using System;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.UtilsLib.Ranges;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Clamps a numeric value to 0..100 in its own type; null passes through as null.
    /// </summary>
    public sealed class PercentageRangeLimitConverter : IValueConverter
    {
        private const sbyte MIN = 0;
        private const sbyte MAX = 100;

        private static PercentageRangeLimitConverter _instance = new PercentageRangeLimitConverter();
        public static PercentageRangeLimitConverter Instance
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

            var type = value.GetType();
            // Only these exact signed and floating-point types are clamped; byte, unsigned types
            // and strings fall through to UnsetValue.
            if (type == typeof(float)) { return RangeLimitHelper.RangeLimit((float)value, MIN, MAX); }
            if (type == typeof(double)) { return RangeLimitHelper.RangeLimit((double)value, MIN, MAX); }
            if (type == typeof(decimal)) { return RangeLimitHelper.RangeLimit((decimal)value, MIN, MAX); }
            if (type == typeof(sbyte)) { return RangeLimitHelper.RangeLimit((sbyte)value, MIN, MAX); }
            if (type == typeof(short)) { return RangeLimitHelper.RangeLimit((short)value, MIN, MAX); }
            if (type == typeof(int)) { return RangeLimitHelper.RangeLimit((int)value, MIN, MAX); }
            if (type == typeof(long)) { return RangeLimitHelper.RangeLimit((long)value, MIN, MAX); }

            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "PercentageRangeLimitConverter: Cannot perform RangeLimit() conversion on supplied value");
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Modifies the target data before passing it to the source object.
        /// This method is called only in TwoWay bindings.
        /// Does *not* perform conversion back but simply returns value as-is.
        /// </summary>
        /// <param name="value">
        /// The target data being passed to the source.
        /// </param>
        /// <param name="targetType">
        /// The type of the target property.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// Simply returns value unchanged.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // just return value untouched as convert back can't work reliably
            return value;
        }
    }
}
