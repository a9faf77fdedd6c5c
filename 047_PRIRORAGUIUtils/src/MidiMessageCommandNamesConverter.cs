/*
 * Converts a MidiMessage.Command value into its display name with the statically imported
 * FullDisplayName, for one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using NetworkTypes = PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MidiLib;
using static PRIRORA.DisplayUtils.MidiMessageCommandNames;
using System.Diagnostics;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class MidiMessageCommandNamesConverter : IValueConverter
    {
        public MidiMessageCommandNamesConverter()
        {
        }

        private static readonly MidiMessageCommandNamesConverter s_instance = new MidiMessageCommandNamesConverter();

		public static MidiMessageCommandNamesConverter Instance { get { return s_instance; } }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// Null yields an empty string rather than an error, so an unset source shows a blank.
			if (value == null)
				return "";

			// Only the exact Command type passes. Other values, even plain numbers, are logged and
			// return UnsetValue so the binding uses its fallback.
			if (value.GetType() != typeof(MidiMessage.Command))
			{
				AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MidiMessageCommandNamesConverter: Unexpected value type");
				return DependencyProperty.UnsetValue;
			}

           return FullDisplayName((MidiMessage.Command)value);
        }

        /// <summary>
        /// Reverse conversion is refused and logged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
			AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MidiMessageCommandNamesConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
        }
    }
}
