namespace PRIRORA.GUIUtils.Operator
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;
  using global::GUIUtils;

  /// <summary>
  /// Class to add integer values
  /// </summary>
  public sealed class AdditionConverter : IMultiValueConverter
  {
    /// <summary>
    /// Initializes a new instance of the AdditionConverter class.
    /// </summary>
    public AdditionConverter()
    {
    }

    /// <summary>
    /// Singleton instance of the converter.
    /// </summary>
    private static readonly AdditionConverter ConverterInstance = new AdditionConverter();

    /// <summary>
    /// Gets the singleton instance of this class.
    /// </summary>
    public static AdditionConverter Instance
    {
      get { return ConverterInstance; }
    }

    /// <summary>
    /// Convert a set of integer values to a single integer
    /// </summary>
    /// <param name="values">Source values</param>
    /// <param name="targetType">Target type</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture info</param>
    /// <returns>Converted value</returns>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // The result is always a double, even when every input is an int.
      double sum = 0.0;

      if (values == null)
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "AdditionConverter: values must be non-null");
        }

        return DependencyProperty.UnsetValue;
      }

      // Only boxed int and double values are summed; null entries, strings and other numeric types
      // such as long or float are skipped silently.
      sum = values.OfType<int>().Aggregate(sum, (m, n) => m + n);
      // The int total is carried into the double pass, so mixed inputs add up; for example 2 and
      // 1.5 give 3.5.
      sum = values.OfType<double>().Aggregate(sum, (m, n) => m + n);

      return sum;
    }

    /// <summary>
    /// Convert a single integer value to a set of integers
    /// </summary>
    /// <param name="value">Source value</param>
    /// <param name="targetTypes">Target types</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture info</param>
    /// <returns>Converted set of values</returns>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
      {
        GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "AdditionConverter: ConvertBack not supported");
        return null;
      }

      return null;
    }
  }
}
