/*
 * Binding converter that takes an array of legend strings and a maximum character count from the
 * converter parameter, and returns the result of PrepareEventArgs.LegendNotLongerThan for them. A
 * null value gives an empty string. A missing parameter, a non-array value or a non-numeric count
 * is traced as an error and gives DependencyProperty.UnsetValue.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    /// <summary>
	/// A Converter that limits legend strings to the maximum number of characters given in the parameter.
	/// </summary>
	public sealed class LegendNotLongerThanConverter : IValueConverter
    {
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		private static readonly LegendNotLongerThanConverter s_instance = new LegendNotLongerThanConverter();
        /// <summary>
        /// One shared instance, so bindings can reuse a single converter object.
        /// </summary>
        public static LegendNotLongerThanConverter Instance => s_instance;

        #region IValueConverter Members

        ///<inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // An empty string rather than UnsetValue, so a missing legend shows as blank text.
                return string.Empty;
            }

            if (parameter == null)
            {
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, 
					"LegendNotLongerThanConverter: max characters must be specified in parameter");
                return DependencyProperty.UnsetValue;
            }

            string[] val;

            try
            {
              // A direct cast, not "as", so any other type, such as a List<string>, throws and is
              // reported by the catch below.
              val = (string[]) (value);
            }
			catch (InvalidCastException)
			{
				GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0, 
					"LegendNotLongerThanConverter: value must specify legend strings that can be cast to string[]");
				return DependencyProperty.UnsetValue;
			}

			// ToString lets the parameter be a boxed int or a XAML string such as "20". Text such
			// as "20px" fails the parse.
			if(!int.TryParse(parameter.ToString(), out int maxChars))
			{
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
					"LegendNotLongerThanConverter: parameter must specify a max number of characters that can be parsed to int");
                return DependencyProperty.UnsetValue;
			}

			return PrepareEventArgs.LegendNotLongerThan(val, maxChars);
        }

        ///<inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                    "LegendNotLongerThanConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

		#endregion IValueConverter Members
	}
}
