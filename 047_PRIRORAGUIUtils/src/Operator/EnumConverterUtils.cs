namespace PRIRORA.GUIUtils.Operator
{
  using System;
  using System.Diagnostics;
  using System.Windows;
  using global::GUIUtils;

  /// <summary>
  /// Helper class for Enum related conversions in GUI context
  /// </summary>
  public static class EnumConverterUtils
  {
    /// <summary>
    /// Function to convert an enum to a string
    /// </summary>
    /// <param name="value">Value should be an Enum of type</param>
    /// <returns>Returns a string value</returns>
    public static string EnumToString(object value)
    {
      string defaultString = string.Empty;
      // Null also takes this branch, so it yields an empty string.
      if (value is Enum == false)
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "EnumConverterUtils.EnumToString: value {0} provided is not an Enum entry.", value);
        }

        return defaultString;
      }

      // A value with no named member, such as a combined flags value, returns null here and so
      // falls back to the empty string.
      string enumAsString = Enum.GetName(value.GetType(), value);
      if (enumAsString != null)
      {
        defaultString = enumAsString;
      }

      return defaultString;
    }

    /// <summary>
    /// Based on a string value, converts it into an Enum value of the specified type
    /// </summary>
    /// <param name="value">String value</param>
    /// <param name="targetType">Target Enum type.</param>
    /// <returns>Enum value specified</returns>
    public static object StringToEnum(string value, Type targetType)
    {
      if (targetType.IsEnum)
      {
        try
        {
          // An empty string gives UnsetValue without an error trace.
          if (value == string.Empty)
          {
            return DependencyProperty.UnsetValue;
          }

          // Matching ignores case; a numeric string is also accepted by Enum.Parse.
          return Enum.Parse(targetType, value, true);
        }
        catch (Exception exp)
        {
          if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
          {
            GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "EnumConverterUtils.StringToEnum: Conversion failed with {0}", exp.ToString());
          }
        }
      }
      else
      {
        if (GuiUtilsCentralRegistry.GuiUtilsTrace != null)
        {
          GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, "EnumConverterUtils.StringToEnum: Cannot convert non-Enum type to Enum");
        }
      }

      // Every failure path ends here, so the binding gets UnsetValue and not an exception.
      return DependencyProperty.UnsetValue;
    }
  }
}
