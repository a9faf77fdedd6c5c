namespace PRIRORA.GUIUtils.Operator
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;
  using global::GUIUtils;

  /// <summary>
  /// Converts a string value into an equivalent Enum
  /// </summary>
  public sealed class StringToEnumConverter : IValueConverter
  {
    /// <summary>
    /// Initializes a new instance of the StringToEnumConverter class.
    /// </summary>
    public StringToEnumConverter()
    {
    }

    /// <summary>
    /// Singleton instance of the converter.
    /// </summary>
    private static readonly StringToEnumConverter ConverterInstance = new StringToEnumConverter();

    /// <summary>
    /// Gets the singleton instance of this class.
    /// </summary>
    public static StringToEnumConverter Instance
    {
      get { return ConverterInstance; }
    }

    /// <summary>
    /// Convert a string value into a typed value
    /// </summary>
    /// <param name="value">String version of the value</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture Information</param>
    /// <returns>Converted value</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The parameter must be the enum Type itself, for example supplied with x:Type in markup.
      if (parameter == null)
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "StringToEnumConverter: Enum type passed in parameter cannot be null.");
        }

        return DependencyProperty.UnsetValue;
      }

      Type typeToUse = parameter as Type;
      if (typeToUse == null)
      {
        // A parameter that is not a Type fails without a trace, unlike the null case above.
        return DependencyProperty.UnsetValue;
      }

      // A null value has nothing to convert, so it is checked before ToString is called.
      if (value == null)
      {
        return DependencyProperty.UnsetValue;
      }

      return EnumConverterUtils.StringToEnum(value.ToString(), typeToUse);
    }

    /// <summary>
    /// Convert a typed value back into a string value
    /// </summary>
    /// <param name="value">Value to convert</param>
    /// <param name="targetType">Target Type</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture Information</param>
    /// <returns>Converted value</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The enum type comes from the value itself, so the target type and parameter are not
      // needed.
      return EnumConverterUtils.EnumToString(value);
    }
  }
}
