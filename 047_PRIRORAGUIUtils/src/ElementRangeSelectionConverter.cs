/*
 * Narrows a bound sequence to a window given by an ElementRangeSpecifier parameter, so a binding
 * can show a slice of a collection. A null value, a value that is not a sequence of objects, or a
 * missing specifier gives UnsetValue, and converting back always fails.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using GUIUtils;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
    public class ElementRangeSelectionConverter : IValueConverter
    {
        private static ElementRangeSelectionConverter _instance = new ElementRangeSelectionConverter();
        public static ElementRangeSelectionConverter Instance
        {
            get { return _instance; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // Covariance lets sequences of reference types pass, but a sequence of value types
            // such as List<int> is not an IEnumerable<object> and is rejected.
            var sourceCollection = value as IEnumerable<object>;
            if (sourceCollection == null)
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "{0}: conversion requires an enumerable value argument", typeof(ElementRangeSelectionConverter));
                return System.Windows.DependencyProperty.UnsetValue;
            }

            if (!(parameter is ElementRangeSpecifier))
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "{0}: {1} must be specified in parameter", typeof(ElementRangeSelectionConverter), typeof(ElementRangeSpecifier));
                return System.Windows.DependencyProperty.UnsetValue;
            }

            var range = (ElementRangeSpecifier) parameter;
            // The result is a deferred query over the source. With StartIndex 2 and Length 3 on
            // ten items it yields the third to fifth items; a window that runs past the end yields
            // fewer.
            return sourceCollection.Skip(range.StartIndex).Take(range.Length);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "{0}: convert-back is not supported", typeof(ElementRangeSelectionConverter));
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
