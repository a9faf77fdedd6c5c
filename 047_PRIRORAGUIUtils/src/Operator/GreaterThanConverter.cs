namespace PRIRORA.GUIUtils.Operator
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;
  using global::GUIUtils;

  /// <summary>
  /// Greater Than Converter
  /// </summary>
  public class GreaterThanConverter : IValueConverter, IMultiValueConverter
  {
    /// <summary>
    /// Initializes a new instance of the GreaterThanConverter class.
    /// </summary>
    public GreaterThanConverter()
    {
    }

    /// <summary>
    /// Singleton instance of the converter.
    /// </summary>
    private static readonly GreaterThanConverter ConverterInstance = new GreaterThanConverter();

    /// <summary>
    /// Gets the singleton instance of this class.
    /// </summary>
    public static GreaterThanConverter Instance
    {
      get { return ConverterInstance; }
    }

    /// <summary>
    /// Check whether the first value is greater than the second one
    /// </summary>
    /// <param name="values">Source values</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture info</param>
    /// <returns>Converted value</returns>
    object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values == null || values.Length < 2 || values[0] == null || values[1] == null)
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "GreaterThanConverter: values must be non-null");
        }

        return DependencyProperty.UnsetValue;
      }

      double value;
      // Unparseable inputs leave the parsed value at 0, so they are compared as zero. Parsing uses
      // the current thread culture, not the binding culture.
      double.TryParse(values[0].ToString(), out value);
      double compareTo;
      double.TryParse(values[1].ToString(), out compareTo);
      // Values beyond the first two are ignored.
      return value > compareTo;
    }

    /// <summary>
    /// Convert a single double value to a set of doubles
    /// </summary>
    /// <param name="value">Source value</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture info</param>
    /// <returns>Converted set of values</returns>
    object[] IMultiValueConverter.ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
      if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
      {
        GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "GreaterThanConverter: ConvertBack not supported");
        return null;
      }

      return null;
    }

    /// <summary>
    /// Check whether the value is greater than the parameter
    /// </summary>
    /// <param name="value">Source values</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture info</param>
    /// <returns>Converted value</returns>
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // As in the multi-value form, a missing value or parameter fails the binding and does not
      // compare against zero.
      if (value == null || parameter == null)
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "GreaterThanConverter: values must be non-null");
        }

        return DependencyProperty.UnsetValue;
      }

      double valueToUse;
      double.TryParse(value.ToString(), out valueToUse);
      double compareToValue;
      // The parameter is parsed with the invariant culture, the way XAML literals are written.
      double.TryParse(System.Convert.ToString(parameter, CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out compareToValue);
      // The comparison is strict; equal values give false.
      return valueToUse > compareToValue;
    }

    /// <summary>
    /// Convert a single value to a single value
    /// </summary>
    /// <param name="value">Source value</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture info</param>
    /// <returns>Converted set of values</returns>
    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
      {
        GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "GreaterThanConverter: ConvertBack not supported");
        return null;
      }

      return null;
    }
  }
}
