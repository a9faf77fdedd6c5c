/*
 * Converts an EventType, EventSourceType or EventDestinationType value into display text using the
 * FullDisplayName overloads imported from the three name classes. Null becomes an empty string,
 * any other type is logged and returns DependencyProperty.UnsetValue, and conversion back is
 * refused.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using PRIRORA.NetworkTypes.Events;
using static PRIRORA.DisplayUtils.EventTypeNames;
using static PRIRORA.DisplayUtils.EventDestinationTypeNames;
using static PRIRORA.DisplayUtils.EventSourceTypeNames;
using System.Diagnostics;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class EventTypeNamesConverter : IValueConverter
    {
        public EventTypeNamesConverter()
        {
        }

        private static readonly EventTypeNamesConverter s_instance = new EventTypeNamesConverter();
        public static EventTypeNamesConverter Instance { get { return s_instance; } }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            // The checks compare exact runtime types, so at most one branch can match and their
            // order does not change the result.
            if (value.GetType() == typeof(EventType))
                return FullDisplayName((EventType)value);
            if (value.GetType() == typeof(EventSourceType))
                return FullDisplayName((EventSourceType)value);
            if (value.GetType() == typeof(EventDestinationType))
                return FullDisplayName((EventDestinationType)value);
			// UnsetValue makes the binding fall back to its FallbackValue or the target's default
			// instead of showing a wrong name.
			AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EventTypeNamesConverter: Unexpected value type");
			return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EventTypeNamesConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
