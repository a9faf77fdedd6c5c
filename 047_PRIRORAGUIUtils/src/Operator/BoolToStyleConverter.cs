namespace PRIRORA.GUIUtils.Operator
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;
  using global::GUIUtils;

  /// <summary>
  /// Convert a bool value into a style
  /// </summary>
  public class BoolToStyleConverter : IValueConverter
  {
    /// <summary>
    /// Style for true value
    /// </summary>
    private Style trueStyle;

    /// <summary>
    /// Style for false value
    /// </summary>
    private Style falseStyle;

    /// <summary>
    /// Initializes a new instance of the BoolToStyleConverter class.
    /// </summary>
    public BoolToStyleConverter()
    {
    }

    /// <summary>
    /// Gets or sets style for true value
    /// </summary>
    public Style TrueStyle
    {
      get { return this.trueStyle; }
      set { this.trueStyle = value; }
    }

    /// <summary>
    /// Gets or sets style for false value
    /// </summary>
    public Style FalseStyle
    {
      get { return this.falseStyle; }
      set { this.falseStyle = value; }
    }

    /// <summary>
    /// Convert a bool value into a style
    /// </summary>
    /// <param name="value">Input value to be converted</param>
    /// <param name="targetType">Type of the target</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted value</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      bool boolValue = false;

      // Anything that is not a bool, including null, fails the binding instead of being treated as
      // false.
      if (value is bool)
      {
        boolValue = (bool)value;
      }
      else
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "BoolToStyleConverter | value must be non-null.");
        }

        return DependencyProperty.UnsetValue;
      }

      // Both styles are checked before any value is returned, so a missing style fails the binding
      // even when the other style would have been chosen.
      if (this.TrueStyle == null)
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "BoolToStyleConverter | TrueStyle must be non-null.");
        }

        return DependencyProperty.UnsetValue;
      }

      if (this.FalseStyle == null)
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "BoolToStyleConverter | FalseStyle must be non-null.");
        }

        return DependencyProperty.UnsetValue;
      }

      if (boolValue == false)
      {
        return this.FalseStyle;
      }

      return this.TrueStyle;
    }

    /// <summary>
    /// Convert a style value into a Boolean value
    /// </summary>
    /// <param name="value">Input value to be converted</param>
    /// <param name="targetType">Type of the target</param>
    /// <param name="parameter">Optional parameter</param>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted value</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Conversion is one-way; the binding always gets UnsetValue back.
      if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
      {
        GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "BoolToStyleConverter: ConvertBack not supported");
      }

      return DependencyProperty.UnsetValue;
    }
  }
}
