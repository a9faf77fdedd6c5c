using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

using PRIRORA.Severity;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// Converter that removes the number of prefix characters given in the parameter from the string.
	/// </summary>
	public sealed class StringWithoutPrefixConverter : IValueConverter
	{
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		private static readonly StringWithoutPrefixConverter instance = new StringWithoutPrefixConverter();
		/// <summary>
		/// Shared stateless instance used by every binding.
		/// </summary>
		public static StringWithoutPrefixConverter Instance => instance;

		#region IValueConverter Members

        ///<inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var s = value as string;
			if (s != null)
			{
				//if this string is too short to begin with, just leave it alone!
				if (s.Length == 0 || parameter == null)
				{
					return s;
				}

				// A parameter that is not a number leaves the text unchanged.
				if (!int.TryParse(parameter.ToString(), out int prefixChars))
				{
					return s;
				}

				// A count equal to the length gives an empty string. A negative count gets past
				// this check and makes Substring throw.
				if (prefixChars > s.Length)
				{
					return s;
				}

				return s.Substring(prefixChars, s.Length - prefixChars);
			}
			// Non-string values give null, not UnsetValue.
			return null;
		}

        ///<inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
					"StringToPrefixConverter: ConvertBack not supported");
			return DependencyProperty.UnsetValue;
		}

		#endregion IValueConverter Members
	}
}
