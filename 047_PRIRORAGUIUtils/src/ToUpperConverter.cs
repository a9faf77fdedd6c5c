/*
 * Upper-cases a string binding value. Null gives UnsetValue, and other types give UnsetValue after
 * an error trace.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// Converter to cast a string value to a uppercase.
	/// </summary>
	public sealed class ToUpperConverter : IValueConverter
    {
        public static ToUpperConverter Instance { get; } = new ToUpperConverter();

        #region IValueConverter Members
 
        ///<inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            string val = value as string;
            if (val != null)
            {
                // The parameterless ToUpper uses the current thread culture's casing rules. The
                // culture argument passed to Convert is not used.
                return val.ToUpper();
            }

            // The format argument is the value's type, so the trace shows a type name rather than
            // the value itself.
            GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, 
					"ToUpperConverter: Cannot convert value '{0}' to string", value.GetType());
            return DependencyProperty.UnsetValue;
        }

        ///<inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, 
					"ToUpperConverter: ConvertBack not supported");
            // Returning UnsetValue leaves the binding source unchanged.
            return DependencyProperty.UnsetValue;
        }

        #endregion IValueConverter Members

    }
}
