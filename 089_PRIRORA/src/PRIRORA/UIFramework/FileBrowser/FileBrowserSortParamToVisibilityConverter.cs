using System;
using System.Windows;
using System.Windows.Data;
using PRIRORA.UIFramework.Sorter.FileBrowser;

namespace PRIRORA.UIFramework.FileBrowser
{
	/// <summary>
	///     Provides a converter for XAML fields to make conditional visibility easier to work with.
	///     Checks whether the current sort parameters array element encodes the specified param.
	/// </summary>
	/// <inheritdoc cref="IValueConverter" />
	public class FileBrowserSortParamToVisibilityConverter : IValueConverter
	{
		/// <inheritdoc />
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var show = false;

			// Throws if the binding gives no ConverterParameter; the parameter must name a
			// FileBrowserSortParameters member.
			var paramString = parameter.ToString();

			if (value is FileBrowserSortParameters paramInput)
			{
				if (Enum.TryParse(paramString, out FileBrowserSortParameters paramValue))
				{
					// A value that is not that enum, or a parameter name that does not parse,
					// gives Collapsed.
					show = paramInput.Equals(paramValue);
				}
			}

			return show ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <inheritdoc />
		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			// One-way only; WPF reads UnsetValue as "no value", so the source is never written
			// back.
			return DependencyProperty.UnsetValue;
		}
	}
}
