using System;
using System.Windows.Data;

namespace PRIRORA.TempestDante.IODevice.ViewModels.Sorter
{
    /// <summary>
    /// Converts a sort parameter to visibility, visible when it matches the converter parameter.
    /// </summary>
    public class DanteDeviceSortParameterToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// A missing parameter throws; an unknown name or a value of another type gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool valuesAreEqual = false;

            // Get the string value forwarded through the converter parameter
            string comparisonValue = parameter.ToString();

            if (value is DanteDeviceSortParameter sortingStratagy)
            {
                // Parsing uses member names, not Description text, and is case-sensitive.
                if (Enum.TryParse<DanteDeviceSortParameter>(comparisonValue, out var filterSetting))
                {
                    valuesAreEqual = sortingStratagy.Equals(filterSetting);
                }
            }

            return valuesAreEqual ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        // Conversion back not supported
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue tells the binding not to write back to the source.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
