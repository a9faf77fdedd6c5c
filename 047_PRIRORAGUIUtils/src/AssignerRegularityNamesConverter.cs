/*
 * Turns an AssignerRegularity into its display text for a WPF binding, and parses text back
 * through a helper. The two shared instances differ only in which name extension they call, so
 * XAML picks the short or the full form by choosing Instance or ShorterNameInstance.
 */
using System;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
    public sealed class AssignerRegularityNamesConverter : IValueConverter
    {
        /// <summary>
        /// Set once at construction; true makes Convert call ShorterFullDisplayName instead of
        /// FullDisplayName.
        /// </summary>
        private readonly bool _preferShorterName;

        public AssignerRegularityNamesConverter(bool preferShorterName = false)
        {
            _preferShorterName = preferShorterName;
        }

        private static AssignerRegularityNamesConverter _instance = new AssignerRegularityNamesConverter();
        public static AssignerRegularityNamesConverter Instance
        {
            get { return _instance; }
        }

        private static AssignerRegularityNamesConverter _shortNameInstance = new AssignerRegularityNamesConverter(true);
        public static AssignerRegularityNamesConverter ShorterNameInstance
        {
            get { return _shortNameInstance; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing source shows as an empty string rather than falling back through
            // UnsetValue.
            if (value == null)
                return "";

            // The exact-type test rejects anything but a boxed AssignerRegularity, including its
            // string form or a plain integer.
            if (value.GetType() != typeof(AssignerRegularity))
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "AssignerRegularityNamesConverter.Convert: Unexpected value type");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            var regularityType = (AssignerRegularity)value;
            return (_preferShorterName) ? regularityType.ShorterFullDisplayName() : regularityType.FullDisplayName();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null target value goes back to the source as an empty string, not as a regularity.
            if (value == null)
                return "";

            if (value.GetType() != typeof(string))
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "AssignerRegularityNamesConverter.ConvertBack: Unexpected value type");
                return System.Windows.DependencyProperty.UnsetValue;
            }

            return AssignerRegularityNamesHelper.GetRegularity((string)value);
        }
    }
}
