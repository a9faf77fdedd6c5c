namespace PRIRORA.GUIUtils.Operator
{
  using System;
  using System.Globalization;
  using System.Windows.Data;

  /// <summary>
  /// Converts to and from a number of the form ax + b
  /// </summary>
  public class FirstDegreeFunctionConverter : IValueConverter
  {
    /// <summary>
    /// Value of a parameter
    /// </summary>
    private double a;

    /// <summary>
    /// Constant value to be added to function
    /// </summary>
    private double b;

    /// <summary>
    /// Initializes a new instance of the FirstDegreeFunctionConverter class.
    /// </summary>
    public FirstDegreeFunctionConverter()
    {
    }

    /// <summary>
    /// Gets or sets value of a
    /// </summary>
    public double A
    {
      get { return this.a; }
      set { this.a = value; }
    }

    /// <summary>
    /// Gets or sets value of b
    /// </summary>
    public double B
    {
      get { return this.b; }
      set { this.b = value; }
    }

    /// <summary>
    /// Converts a number to linear number of the form ax + b
    /// </summary>
    /// <param name="value">Input value to be converted</param>
    /// <param name="targetType">Type of the target</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted value</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A converter parameter, when it converts to a number, overrides A for this call only.
      double parameterValue = this.ConvertToDouble(parameter, this.A);
      double val = this.ConvertToDouble(value, 0);
      // For example A = 2 and B = 1 map 3 to 7.
      return (parameterValue * val) + this.B;
    }

    /// <summary>
    /// Converts a number from linear number of the form ax + b to a standard number
    /// </summary>
    /// <param name="value">Input value to be converted</param>
    /// <param name="targetType">Type of the target</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted value</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      double parameterValue = this.ConvertToDouble(parameter, this.A);
      // Inverse of Convert, so A = 2 and B = 1 map 7 back to 3; when the slope is 0 the result is
      // infinite or NaN.
      return (this.ConvertToDouble(value, 0) - this.B) / parameterValue;
    }

    /// <summary>
    /// Convert input values into a double
    /// </summary>
    /// <param name="value">Input value</param>
    /// <param name="defaultValue">Default value to use if input value is null</param>
    /// <returns>Converted value</returns>
    private double ConvertToDouble(object value, double defaultValue)
    {
      double doubleValue;
      if (value == null)
      {
        doubleValue = defaultValue;
      }
      else
      {
        try
        {
          // Strings are parsed with the current culture, and any failure falls back to the default
          // rather than throwing.
          doubleValue = System.Convert.ToDouble(value);
        }
        catch
        {
          doubleValue = defaultValue;
        }
      }

      return doubleValue;
    }
  }
}
