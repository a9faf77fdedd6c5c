using System;
using System.Windows.Data;
using GUIUtils;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Scales a value by a factor parsed from the parameter. Instance requires a boxed double, and
    /// IntInstance a boxed int.
    /// </summary>
    public sealed class MultiplicationConverter : IValueConverter
    {
        private readonly bool _intConverter;

        private MultiplicationConverter(bool intConverter = false)
        {
            _intConverter = intConverter;
        }

        private static MultiplicationConverter _instance = new MultiplicationConverter();
        public static MultiplicationConverter Instance
        {
            get { return _instance; }
        }

        private static MultiplicationConverter _intInstance = new MultiplicationConverter(true);
        public static MultiplicationConverter IntInstance
        {
            get { return _intInstance; }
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
            // Exact boxed types are required, so an int bound to Instance or a double bound to
            // IntInstance is rejected.
            if (_intConverter && !(value is int))
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "MultiplicationConverter.IntInstance: value must be an int");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            if (!_intConverter && !(value is double))
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "MultiplicationConverter: value must be a double");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            double result;
            // The factor is parsed with the invariant culture, the way XAML literals are written.
            if (parameter != null && double.TryParse(System.Convert.ToString(parameter, System.Globalization.CultureInfo.InvariantCulture),
                System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                // In int mode the factor is truncated before multiplying, so 7 with "1.5" gives 7,
                // and 7 with "2.9" gives 14.
                return (_intConverter ? (int)value * (int)result : (double)value * result);
            }

            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "MultiplicationConverter: Cannot parse parameter to double");
            return System.Windows.DependencyProperty.UnsetValue;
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
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "MultiplicationConverter: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
