using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using GUIUtils;

using PRIRORA.Severity;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// Converter that replaces given value's occurance of first element (before |) with the second (after |)
	/// in the ConverterParameter.
	/// </summary>
	public sealed class StringReplaceConverter : IValueConverter
	{
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		private static readonly StringReplaceConverter instance = new StringReplaceConverter();
		/// <summary>
		/// Shared stateless instance used by every binding.
		/// </summary>
		public static StringReplaceConverter Instance => instance;
		#region IValueConverter Members
		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
						"StringReplaceConverter | value must be non-null.");
				return DependencyProperty.UnsetValue;
			}
			if (!(parameter is string))
			{
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
						"StringReplaceConverter | parameter must be a non-null string.");
				return DependencyProperty.UnsetValue;
			}

			// Only the first two parts are used: "a|b|c" replaces "a" with "b". An empty first
			// part makes Replace throw.
			string[] p = ((string)parameter).Split('|');
			if (p.Count() < 2)
			{
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
						"StringReplaceConverter | parameter must contain old and new values separated by '|'.");
				return DependencyProperty.UnsetValue;
			}

			// Enums are replaced by name. Any other non-string value is converted
			// to its string form using the given culture.
			string s = value.GetType().IsEnum ? value.ToString() : (value as string ?? System.Convert.ToString(value, culture));

			return s.Replace(p[0], p[1]);
		}

		/// <summary>
		/// Converts a value back. 
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
					"StringReplaceConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}

		#endregion IValueConverter Members
	}
}
