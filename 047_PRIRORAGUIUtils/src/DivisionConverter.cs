using System;
using System.Windows.Data;
using GUIUtils;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Divides a boxed double by a divisor parsed from the parameter; for example, value 10.0 with
    /// parameter "4" gives 2.5.
    /// </summary>
    public sealed class DivisionConverter : IValueConverter
    {
        private static DivisionConverter _instance = new DivisionConverter();
        public static DivisionConverter Instance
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
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: value must be non-null");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            if (parameter == null)
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: The divisor must be specified in parameter");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            double numerator;
            try
            {
                // Unboxing requires an exact double, so a boxed int such as 5 throws here and is
                // reported, and is not converted.
                numerator = (double) value;
            }
            catch (System.InvalidCastException)
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: value must specify a dividend - the number to be divided - that can be cast to double");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            double denominator;
            // The divisor is parsed with the invariant culture, the way XAML literals are written.
            if (!double.TryParse(System.Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture),
                System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture, out denominator))
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: parameter must specify a divisor - the number by which the value will be divided - that can be parsed to double");
                return System.Windows.DependencyProperty.UnsetValue;                
            }

            // A zero divisor is rejected rather than returning infinity or NaN. Negative zero also
            // equals zero, so it is rejected too.
            if (denominator.Equals(0))
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: parameter must specify a divisor - the number by which the value will be divided - and cannot be 0.0");
                return System.Windows.DependencyProperty.UnsetValue;                                
            }

            return numerator / denominator;
        }

        /// <summary>
        /// Modifies the target data before passing it to the source object.  This method is called only in TwoWay bindings.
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
        /// A converted value. If the method returns null, the valid null value is used.
        /// A return value of System.Windows.DependencyProperty.UnsetValue indicates that
        /// the converter did not produce a value, and that the binding will use the System.Windows.Data.BindingBase.FallbackValue
        /// if it is available, or else will use the default value.
        /// A return value of System.Windows.Data.Binding.DoNothing indicates that the
        /// binding does not transfer the value or use the System.Windows.Data.BindingBase.FallbackValue or
        /// the default value.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "DivisionConverter: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
