/*
 * Turns an LED colour enum value into a human-readable colour name for a WPF binding, one way
 * only. Values that are not an LedColourType, or that match no listed case, are written to the
 * shared converter trace and returned as DependencyProperty.UnsetValue.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GUIUtils
{
	public sealed class ColorNameConverter : IValueConverter
	{
		/// <summary>
		/// Shared stateless instance, so XAML can reference one converter instead of creating a new
		/// one per binding.
		/// </summary>
		public static ColorNameConverter Instance
		{
			get { return s_instance; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is LedColourType)
			{
				switch ((LedColourType)value)
				{
					case LedColourType.White:		return "White";
					case LedColourType.Red:			return "Red";
					case LedColourType.Green:		return "Green";
					case LedColourType.Blue:		return "Blue";
					case LedColourType.Cyan:		return "Cyan";
					case LedColourType.Magenta:		return "Magenta";
					case LedColourType.Yellow:		return "Yellow";
					case LedColourType.Orange:		return "Orange";
					case LedColourType.Purple:		return "Purple";
					case LedColourType.LightGreen:	return "Light Green";
					case LedColourType.Pink:		return "Pink";
					case LedColourType.LightBlue:	return "Light Blue";
					// NotSet is shown as "None" rather than as an empty label.
					case LedColourType.NotSet:		return "None";
					// Any LedColourType value without a case here falls out of the switch to the
					// error path below.
					default: break;
				}
			}

			global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ColorNameConverter: Cannot convert value to a colour name.");
			// UnsetValue makes the binding use its FallbackValue or the target's default instead
			// of a wrong string.
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "ColorNameConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}

		public ColorNameConverter()
		{
		}

		private static readonly ColorNameConverter s_instance = new ColorNameConverter();
	}
}
