namespace PRIRORA.Diagnostics.Reflection
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using CmdInterp;
  using CmdInterp.OutputFormatting;
  using UtilsLib;
  /// <summary>
  /// Object to hold a property name and its associated value
  /// </summary>
  public sealed class PropertyNameValuePair
  {
    /// <summary>Name of the Value</summary>
    private string m_name;

    /// <summary>Value of the Property Name</summary>
    private object m_value;

    /// <summary>Constructor</summary>
    public PropertyNameValuePair()
    {
    }

    /// <summary>Property for Name of Property Name Value Pair</summary>
    public string Name
    {
      get { return m_name; }

      set { m_name = value; }
    }

    /// <summary>Property for Value of Property Name Value Pair</summary>
    public object Value
    {
      get { return m_value; }

      set { m_value = value; }
    }

    internal object FormattedValue
    {
      get
      {
        // A null value gives a null cell instead of throwing in ToString.
        object value = Value;

        if (value == null)
        {
          return null;
        }

        // Collections are rendered through AsString and other values through ToString. The
        // overload taking a string then trims the result to one line.
        string valueStr = GetPropertyValueString(value);

        return GetPropertyValueString(valueStr);
      }
    }

    private static string GetPropertyValueString(object value)
    {
      ICollection col = value as ICollection;

      // If we've got a collection return the collection
      if (col != null)
      {
        return col.AsString();
      }

      // Return the object itself
      return value.ToString();
    }

    private static object GetPropertyValueString(string valueStr)
    {
      // Split the string by \n and only display the first line - just looks better and easier to compare lists
      string[] arr = valueStr.Split('\n');

      // For multi-line text only the first line is kept, and "..." marks that more follows. This
      // keeps table rows one line high.
      if (arr.Length > 1)
      {
        // Take while not CR or LF else it spoils the column widths,
        // only really want to know that more data is coming after this.
        return new string(arr[0].TakeWhile(f => !(f == '\n' || f == '\r')).ToArray()) + "...";
      }

      return valueStr;
    }
  }

  /// <summary>A class for helping with reflection calls</summary>
  public static class ReflectionHelpers
  {
    /// <summary>
    /// Get a collection of property values from staticType
    /// </summary>
    /// <param name="type">Type to use</param>
    /// <returns>Collection of property values</returns>
    public static IEnumerable<PropertyNameValuePair> GetValuesOfPublicStaticProperties(Type type)
    {
      // Properties are read with a null target because they are static. Selection is lazy, so
      // getters run each time the sequence is enumerated, and a throwing getter fails at that
      // point.
      return type.GetProperties(BindingFlags.Public | BindingFlags.Static).Select(
        f => new PropertyNameValuePair
               {
                 Name = f.Name,
                 Value = f.GetValue(null, null)
               });
    }

    /// <summary>
    /// Turn a collection of name value pairs into a string for displaying nicely
    /// </summary>
    /// <param name="properties">List of property names and values to use</param>
    /// <returns>Formatted string</returns>
    public static string TabulatePropertyValues(IEnumerable<PropertyNameValuePair> properties)
    {
      // The value column uses FormattedValue, so every cell is already one line or null.
      using (Tabulator<PropertyNameValuePair> tabulator = new Tabulator<PropertyNameValuePair>(
        new ColumnDefinition<PropertyNameValuePair>("name", f => f.Name),
        new ColumnDefinition<PropertyNameValuePair>("value", f => f.FormattedValue)))
      {
        return tabulator.Tabulate(properties);
      }
    }
  }

  /// <summary>A base class for showing the public static property values of a type</summary>
  public abstract class ShowPublicStaticPropertiesCommand
  {
    private readonly string commandName;
    private readonly Type _staticType;

    /// <summary>
    /// Constructor for derived classes
    /// </summary>
    /// <param name="commandName">Name used to list, state etc</param>
    /// <param name="staticType">Static class to get, e.g. typeof(MonoChainKl)</param>
    protected ShowPublicStaticPropertiesCommand(string commandName, Type staticType)
    {
      this.commandName = commandName;
      _staticType = staticType;
    }

    /// <summary>
    /// Command to attach to an interpreter level to show values
    /// </summary>
    public CmdBase Cmd
    {
      get
      {
        // Each read of Cmd builds a new command object bound to this instance's Display.
        return new Cmd(commandName, $"Displays the public properties of {_staticType}", Display);
      }
    }

    private IEnumerable<PropertyNameValuePair> AllProperties
    {
      // Sorting by name keeps the output order stable, because reflection does not guarantee
      // property order.
      get { return ReflectionHelpers.GetValuesOfPublicStaticProperties(_staticType).OrderBy(f => f.Name); }
    }

    private void Display()
    {
      Console.WriteLine(ReflectionHelpers.TabulatePropertyValues(AllProperties));
    }
  }
}
