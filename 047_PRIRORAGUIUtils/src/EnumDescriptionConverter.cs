using System;
using System.Windows.Data;
using GUIUtils;
using System.Reflection;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Shows an enum's Description attribute text, or its name when the attribute is absent. A Type
    /// parameter allows plain integral values to be used.
    /// </summary>
    public sealed class EnumDescriptionConverter : IValueConverter
    {
        private static EnumDescriptionConverter _instance = new EnumDescriptionConverter();
        public static EnumDescriptionConverter Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Converts an Enum value to its displayable descriptive string.
        /// If the Enum does not have a Description attribute the Enum's literal is
        /// returned instead.
        /// NOTE: the parameter may optionally be used to specify the Enum Type when
        /// value is given in the form of an integral value.
        /// </summary>
        /// <param name="value">
        /// The Enum to convert.  This may be a typed instance of the Enum or an int
        /// that can be cast to the Enum specified in parameter.
        /// </param>
        /// <param name="targetType">
        /// The type of the binding target property.
        /// This parameter is not used.
        ///</param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// If this parameter is specified it must be of type Type and must be an Enum,
        /// otherwise the value parameter is assumed to already be typed with the Enum.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// This parameter is not used.
        /// </param>
        /// <returns>
        /// A System.String containing the value of the Enum's associated Description attribute.
        /// If there is no Description specified, the string value of the enumerated value is
        /// returned.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unset input passes through untouched, so multi-binding placeholders are not logged
            // as errors.
            if (Equals(value, DependencyProperty.UnsetValue))
                return DependencyProperty.UnsetValue;

            try
            {
                if (value != null)
                {
                    if (parameter == null)
                    {
                        // A flags combination or an undefined value formats as text with no
                        // matching field, so GetField returns null and the lookup throws; the
                        // catch below reports it as UnsetValue.
                        string valueStr = value.ToString();
                        var attribute = value.GetType()
                            .GetField(valueStr)
                            .GetCustomAttributes(typeof(DescriptionAttribute), false)
                            .FirstOrDefault() as DescriptionAttribute;
                        if (attribute != null)
                            return attribute.Description;
                        return valueStr;
                    }
                    else
                    {
                        var enumType = parameter as Type;
                        if ((enumType != null) && enumType.IsEnum)
                        {
                            // GetName returns null for a value the enum does not define, and
                            // GetField(null) then throws into the catch.
                            var enumName = Enum.GetName(enumType, value);
                            var attribute = enumType.GetField(enumName)
                                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                                .FirstOrDefault() as DescriptionAttribute;
                            if (attribute != null)
                                return attribute.Description;
                            return enumName;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "EnumDescriptionConverter: Unable to convert value to Enum description with {0}", exception);
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // This is reached for a null value, or when the parameter is present but is not an
            // enum Type.
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "EnumDescriptionConverter: Unable to convert value to Enum description");
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="value">
        /// The target data being passed to the source.
        /// </param>
        /// <param name="targetType">
        /// The type of the target property.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// Calling ConvertBack always returns System.Windows.DependencyProperty.UnsetValue.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Logging._severityTraceData.TraceEvent(TraceEventType.Error, 0, "EnumDescriptionConverter: ConvertBack not supported");
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
