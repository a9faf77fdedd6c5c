using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Diagnostics;
using GUIUtils;
using System.Windows;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Holds IMultiValueConverter and IValueConverter items in a chain; the first multi-value
    /// converter receives the binding's values array, and each later item receives the previous
    /// result.
    /// </summary>
    public sealed class MultiValueConverterGroup : List<object>, IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target using the `IMultiValueConverter` objects in the list.
        /// </summary>
        /// <param name="values">
        /// The array of values that the source bindings in the Microsoft.Windows.Data.MultiBinding
        /// produces. The value System.Windows.DependencyProperty.UnsetValue indicates that
        /// the source binding has no value to provide for conversion.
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
        /// A converted value.
        /// If the method returns null, the valid null value is used.
        /// A return value of System.Windows.DependencyProperty.UnsetValue indicates that
        /// the converter did not produce a value, and that the binding will use the System.Windows.Data.BindingBase.FallbackValue
        /// if it is available, or else will use the default value.
        /// A return value of System.Windows.Data.Binding.DoNothing indicates that the
        /// binding does not transfer the value or use the System.Windows.Data.BindingBase.FallbackValue or
        /// the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The chain starts with the whole array, so the first item must be a multi-value
                // converter; a single-value converter at the front would receive the array itself.
                object result = values;
                foreach (var converter in this)
                {
                    var multiValueConverter = converter as IMultiValueConverter;
                    if (multiValueConverter != null)
                    {
                        // A multi-value converter after the first receives null unless the
                        // previous result is an object array, because the "as" cast yields null
                        // otherwise.
                        result = multiValueConverter.Convert(result as object[], targetType, parameter, culture);
                    }
                    else
                    {
                        // Items that are neither kind of converter are skipped silently, and the
                        // result passes through unchanged.
                        var valueConverter = converter as IValueConverter;
                        if (valueConverter != null)
                        {
                            result = valueConverter.Convert(result, targetType, parameter, culture);
                        }
                    }
                }

                // An empty group returns the input values array unchanged.
                return result;
            }
            catch (Exception ex)
            {
                // Any exception from a converter in the chain ends the conversion with UnsetValue,
                // so the binding falls back instead of throwing.
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "MultiValueConverterGroup: Convert failed with {0}", ex.ToString());
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">
        /// The value that the binding target produces.
        /// </param>
        /// <param name="targetTypes">
        /// The array of types to convert to. The array length indicates the number and
        /// types of values that are suggested for the method to return.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// An System.Object[] array of values that have been converted from the target
        /// value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "MultiValueConverterGroup: ConvertBack not supported");
            return null;
        }
    }
}
