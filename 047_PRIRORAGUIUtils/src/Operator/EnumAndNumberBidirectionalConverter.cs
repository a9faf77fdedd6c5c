namespace PRIRORA.GUIUtils.Operator
{
  using System;
  using System.Globalization;
  using System.Windows.Data;

  /// <summary>
  /// Converter for an Enum value to a number and vice-versa
  /// </summary>
  public sealed class EnumAndNumberBidirectionalConverter : IValueConverter
  {
    /// <summary>
    /// Initializes a new instance of the EnumAndNumberBidirectionalConverter class.
    /// </summary>
    public EnumAndNumberBidirectionalConverter()
    {
    }

    /// <summary>
    /// Singleton Instance of converter
    /// </summary>
    private static readonly EnumAndNumberBidirectionalConverter ConverterInstance = new EnumAndNumberBidirectionalConverter();

    /// <summary>
    /// Gets single instance of EnumAndNumberBidirectionalConverter
    /// </summary>
    public static EnumAndNumberBidirectionalConverter Instance
    {
      get { return ConverterInstance; }
    }

    /// <summary>
    /// Convert Enum to number or vice-versa
    /// </summary>
    /// <param name="value">Value to convert from</param>
    /// <param name="targetType">Value to convert to</param>
    /// <param name="parameter">Converter parameter.</param>
    /// <param name="culture">Culture Information</param>
    /// <returns>Converted value</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
      {
        // A null input yields null instead of UnsetValue.
        return null;
      }

      // The target type is checked first, so converting to an enum wins even when the source is
      // also an enum. Enum.ToObject needs an integral value or an enum; other types throw.
      if (targetType.IsEnum)
      {
        // Convert number to enum
        return (Enum.ToObject(targetType, value));
      }

      if (value.GetType().IsEnum)
      {
        // Convert enum to number
        Type underlyingType = Enum.GetUnderlyingType(value.GetType());
        // Gives the enum's raw numeric value in its underlying integral type, for example an
        // int-based enum becomes an int.
        return (System.Convert.ChangeType(value, underlyingType));
      }

      // Null is returned when neither side is an enum.
      return null;
    }

    /// <summary>
    /// Convert Enum to number or vice-versa
    /// </summary>
    /// <param name="value">Value to convert from</param>
    /// <param name="targetType">Value to convert to</param>
    /// <param name="parameter">Converter parameter.</param>
    /// <param name="culture">Culture Information</param>
    /// <returns>Converted value</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The same logic serves both directions because the direction is worked out from the types.
      return this.Convert(value, targetType, parameter, culture);
    }
  }
}
