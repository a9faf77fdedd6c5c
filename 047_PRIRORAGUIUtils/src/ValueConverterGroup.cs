using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Diagnostics;
using GUIUtils;
using System.Windows;
using System.Linq;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Chains single-value converters in list order; each converter receives the previous result
    /// and the same target type, parameter and culture.
    /// </summary>
    public sealed class ValueConverterGroup : List<IValueConverter>, IValueConverter
    {
        /// <summary>
        /// Converts a value by passing it through each converter in the list in turn.
        /// The conversion result is passed to subsequent converters in the list.
        /// </summary>
        /// <param name="value">
        /// The value produced by the binding source.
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
            // The context object carries the fixed conversion arguments so that Aggregate can use
            // a two-argument step function.
            var context = new ConversionContext {
                _targetType = targetType,
                _parameter = parameter,
                _culture = culture };
            try
            {
                // An empty group returns the input value unchanged. A null entry in the list
                // throws and is caught below.
                return this.Aggregate(value, context.Apply);
            }
            catch (Exception ex)
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "ValueConverterGroup: Convert failed with {0}", ex.ToString());
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Converts a shared value to the binding source values.
        /// </summary>
        /// <param name="value">
        /// The value that the binding target produces.
        /// </param>
        /// <param name="targetType">
        /// The type to convert to.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// A value that has been converted from the target value back to the source value.
        /// This method does not typically return null.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "ValueConverterGroup: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Binds the target type, parameter and culture once so each Aggregate step only passes the
        /// running value and the next converter.
        /// </summary>
        private sealed class ConversionContext
        {
            public Type _targetType;
            public object _parameter;
            public System.Globalization.CultureInfo _culture;

            internal object Apply(object value, IValueConverter converter)
            {
                return converter.Convert(value, _targetType, _parameter, _culture);
            }
        }
    }
}
