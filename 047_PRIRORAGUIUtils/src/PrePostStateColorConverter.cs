/*
 * Maps a boolean to one of two application brushes: the green LED background when true and the
 * plain LED background when false. Both brushes are looked up once, on first use of the type, so
 * resources added or replaced afterwards are not seen. Non-bool input is traced and returned as
 * DependencyProperty.UnsetValue, and ConvertBack is not supported.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	public sealed class PrePostStateColorConverter : IValueConverter
	{
		public static PrePostStateColorConverter Instance
		{
			get { return s_instance; }
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-bool value, such as a nullable bool with no value, fails this test and
			// takes the error path.
			if (value is bool)
			{
				if (!((bool)value))
				{
					return s_inactiveBrush;
				}
				else
				{
					return s_activeBrush;
				}
			}

			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "PrePostStateColorConverter: Cannot convert a non-bool value");
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "PrePostStateColorConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}

		static PrePostStateColorConverter()
		{
			// The cast to SolidColorBrush requires both resources to be solid brushes. If a key is
			// missing, TryFindResource returns null and Convert will then return null for that
			// state.
			s_activeBrush = (SolidColorBrush)Application.Current.TryFindResource("LedGreenBackgroundBrush");
			s_inactiveBrush = (SolidColorBrush)Application.Current.TryFindResource("LedBackgroundBrush");
		}

		public PrePostStateColorConverter()
		{
		}

		private static readonly PrePostStateColorConverter s_instance = new PrePostStateColorConverter();

		private static readonly SolidColorBrush s_activeBrush;
		private static readonly SolidColorBrush s_inactiveBrush;
	}
}
