namespace PRIRORA.GUIUtils.Operator
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  /// <summary>
  /// IsNull value converter
  /// </summary>
  public class IsNullConverter : IValueConverter
  {
    /// <summary>
    /// Gets the instance of the converter
    /// </summary>
    public static IsNullConverter Instance { get; } = new IsNullConverter();

    /// <summary>
    /// Convert a value
    /// </summary>
    /// <param name="value">Value to convert</param>
    /// <param name="targetType">Type of the target</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture Information</param>
    /// <returns>Converted value</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Without a usable parameter the converter returns true for null; a parameter of true
      // inverts this to true for non-null.
      bool targetSettingForNull = false;
      if (parameter != null)
      {
        if (parameter is bool)
        {
          bool k = (bool)parameter;
          targetSettingForNull = k;
        }
        else
        {
          bool p;
          // String parameters from markup, such as "True", are accepted without regard to case;
          // unparseable text keeps the default.
          if (bool.TryParse(parameter.ToString(), out p))
          {
            targetSettingForNull = p;
          }
        }
      }

      return (targetSettingForNull) ? (value != null) : (value == null);
    }

    /// <summary>
    /// Convert back the value
    /// </summary>
    /// <param name="value">Value to convert back</param>
    /// <param name="targetType">Type of the target</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture Information</param>
    /// <returns>Converted value</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return DependencyProperty.UnsetValue;
    }
  }
}
