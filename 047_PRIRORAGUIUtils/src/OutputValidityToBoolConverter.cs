using System;
using System.Windows;
using System.Windows.Data;
using NetworkTypes = PRIRORA.NetworkTypes;
using System.Globalization;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// IValueConverter implementaiton to translate an <see cref="NetworkTypes.OutputValidity"/> value
	/// to a <see langword="true"/> if the value is Okay, else <see langword="false"/>
	/// </summary>
	public class OutputValidityToBoolConverter : IValueConverter
	{
		/// <summary>
		/// Initialises a new <see cref="OutputValidityToBoolConverter"/> instance
		/// </summary>
		public OutputValidityToBoolConverter()
		{
		}

		private static readonly OutputValidityToBoolConverter s_instance = new OutputValidityToBoolConverter();

		/// <summary>
		/// Gets a constant singleton instance of this converter
		/// </summary>
		public static OutputValidityToBoolConverter Instance { get { return s_instance; } }

		/// <summary>
		/// Converts a <see cref="NetworkTypes.OutputValidity"/> value into a <see langword="bool"/>, depending on whether the DHL is operational.
		/// </summary>
		/// <param name="value">A <see cref="NetworkTypes.OutputValidity"/> value - if not the <see cref="NetworkTypes.OutputValidity"/> <see langword="enum"/> type, converts to <see cref="DependencyProperty.UnsetValue"/></param>
		/// <param name="targetType">Unused</param>
		/// <param name="parameter">Unused</param>
		/// <param name="culture">Unused</param>
		/// <returns>A <see langword="bool"/> object</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not an OutputValidity becomes null here, so the converter returns
			// UnsetValue instead of a bool.
			var validity = (value as NetworkTypes.OutputValidity?);
			if (validity.HasValue)
			{
				// Only OutputValid is true; every other validity is false.
				if (validity.HasValue && (validity == NetworkTypes.OutputValidity.OutputValid))
					return true;
				return false;
			}

			return DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Unused
		/// </summary>
		/// <param name="value">Unused</param>
		/// <param name="targetType">Unused</param>
		/// <param name="parameter">Unused</param>
		/// <param name="culture">Unused</param>
		/// <returns>null</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
