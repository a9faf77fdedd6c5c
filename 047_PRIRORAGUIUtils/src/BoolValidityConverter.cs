namespace PRIRORA.GUIUtils
{
	using System;
    using System.Diagnostics;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;
	using ST = global::GUIUtils.Trace;
	using NT = PRIRORA.NetworkTypes;

	/// <summary>
	/// Converts an input or output validity value to a boolean.
	/// </summary>
	public sealed class BoolValidityConverter : IValueConverter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BoolValidityConverter"/> class.
		/// </summary>
		public BoolValidityConverter()
		{
		}

		/// <summary>
		/// Singleton instance for the common case.
		/// </summary>
		private static readonly BoolValidityConverter s_instance = new BoolValidityConverter();

		/// <summary>
		/// Gets the singleton instance for the common case.
		/// </summary>
		public static BoolValidityConverter Instance { get { return s_instance; } }

		#region IValueConverter Members

		/// <summary>
		/// Converts validity into bool.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <param name="targetType">Type of the target - must be either <see cref="NT.InputValidity"/> or <see cref="NT.OutputValidity"/>.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>
		/// <see cref="DependencyProperty.UnsetValue"/> if <paramref name="value"/> is null, or an
		/// invalid input or output validity value; otherwise equivalent bool value.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				ST.trace.TraceEvent(TraceEventType.Error, 0, "BoolValidityConverter.Convert: value must be non-null");
				return DependencyProperty.UnsetValue;
			}

			// A bool maps to a validity of the requested target type. Any other value is treated
			// as a validity going back to bool, so one converter serves both directions.
			if (value is bool)
			{
				if (targetType == typeof(NT.InputValidity))
				{
					return ((bool)value) ? NT.InputValidity.InputValid : NT.InputValidity.InputInvalid;
				}
				else if (targetType == typeof(NT.OutputValidity))
				{
					return ((bool)value) ? NT.OutputValidity.OutputValid : NT.OutputValidity.OutputInvalid;
				}
				else
                {
					ST.trace.TraceEvent(TraceEventType.Error, 0, "BoolValidityConverter.Convert: Unsupported target type");
					return DependencyProperty.UnsetValue;
				}
			}
			else
			{
				// Here targetType must be object or bool, or ConvertBack rejects it.
				return this.ConvertBack(value, targetType, parameter, culture);
			}
		}

		/// <summary>
		/// Converts back to bool from either input or output validity.
		/// </summary>
		/// <param name="value">The value to convert</param>
		/// <param name="targetType">Either object or bool.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>
		/// bool <see cref="DependencyProperty.UnsetValue"/> if <paramref name="value"/> is not assignable to <see cref="NT.InputValidity"/> or null.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				ST.trace.TraceEvent(TraceEventType.Error, 0, "BoolValidityConverter.ConvertBack: value must be non-null");
				return DependencyProperty.UnsetValue;
			}

			if (targetType != typeof(object) && targetType != typeof(bool))
			{
				ST.trace.TraceEvent(TraceEventType.Error, 0, "BoolValidityConverter.ConvertBack: Unsupported target type");
				return DependencyProperty.UnsetValue;
			}

			if (value is NT.InputValidity)
			{
				switch ((NT.InputValidity)value)
				{
					// Untested counts as not valid, the same as Invalid.
					case NT.InputValidity.InputValidUnknown: return false;
					case NT.InputValidity.InputInvalid:  return false;
					case NT.InputValidity.InputValid:    return true;

					// An undefined enum value, such as a cast integer, lands here and is traced
					// rather than mapped.
					default:
						ST.trace.TraceEvent(TraceEventType.Error, 0, "BoolValidityConverter.ConvertBack: value out of range");
						return DependencyProperty.UnsetValue;
				}
			}
			else if (value is NT.OutputValidity)
			{
				switch ((NT.OutputValidity)value)
				{
					case NT.OutputValidity.OutputValidUnknown:       return false;
					case NT.OutputValidity.OutputInvalid:        return false;
					case NT.OutputValidity.OutputValid:          return true;

					default:
						ST.trace.TraceEvent(TraceEventType.Error, 0, "BoolValidityConverter.ConvertBack: value out of range");
						return DependencyProperty.UnsetValue;
				}
			}

			ST.trace.TraceEvent(TraceEventType.Error, 0, "BoolValidityConverter.ConvertBack: Unsupported value type");
			return DependencyProperty.UnsetValue;
		}

		#endregion
	}
}
