/*
 * Turns a boxed GpiInputAction or GpiOutputAction into its display name through the statically
 * imported FullDisplayName overloads, for one-way bindings. Null gives an empty string, and any
 * other type is traced as an error and yields DependencyProperty.UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using PRIRORA.NetworkTypes.Events;
using static PRIRORA.DisplayUtils.EventGpiInputActionNames;
using static PRIRORA.DisplayUtils.EventGpiOutputActionNames;
using System.Diagnostics;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class EventGpiActionNamesConverter : IValueConverter
    {
        public EventGpiActionNamesConverter()
        {
        }

        private static readonly EventGpiActionNamesConverter s_instance = new EventGpiActionNamesConverter();
        public static EventGpiActionNamesConverter Instance { get { return s_instance; } }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            // GetType equality accepts only these exact enum types, so an integer holding the same
            // number is rejected rather than converted.
            if (value.GetType() == typeof(GpiInputAction))
                return FullDisplayName((GpiInputAction)value);
            if (value.GetType() == typeof(GpiOutputAction))
                return FullDisplayName((GpiOutputAction)value);
            AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EventGpiActionNamesConverter: Unexpected value type");
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Editing through the binding is not possible, so the attempt is logged and nothing is
        /// written back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EventGpiActionNamesConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
