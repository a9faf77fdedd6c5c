using System;
using System.Windows.Data;
using System.Linq;
using GUIUtils;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// Returns true only when every bound value is boxed true; an empty values array gives true.
	/// </summary>
	public sealed class LogicAndConverter : IMultiValueConverter
	{
		private static LogicAndConverter _instance = new LogicAndConverter();
		public static LogicAndConverter Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Determines if all values are true.
		/// </summary>
		/// <param name="values">
		/// The array of values that the source bindings in the Microsoft.Windows.Data.MultiBinding
		/// produces.  System.Boolean values are expected.
		/// </param>
		/// <param name="targetType">
		/// The type of the binding target property.  This should be System.Boolean type.
		/// </param>
		/// <param name="parameter">
		/// The converter parameter to use.
		/// </param>
		/// <param name="culture">
		/// The culture to use in the converter.
		/// </param>
		/// <returns>
		/// True only if all of the supplied values are true, otherwise false.
		/// </returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null entry, UnsetValue
			// or non-boolean values give false.
			return values.All(value => true.Equals(value));
		}

		/// <summary>
		/// This method is not supported and always returns null.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "LogicAndConverter: ConvertBack not supported");
			return null;
		}
	}
}
