using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using GUIUtils;


namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Takes in a List&lt;int&gt; representing dimensions to be set in Vca displays and returns a string
    /// that can be shown in the display space. An optional parameter allows only partial strings, gaining an ellipsis to denote
    /// more dimensions. Eg if parameter = 1 returns the first int of the list, with the ellipsis on the end if multiple ints exist.
	/// </summary>
	public class VcaIntListToStringConverter : IValueConverter
    {
        /// <summary>
        /// Number of spaces to show, with ellipsis displayed if not all spaces can be shown.
        /// </summary>
        private const int defaultSpaceCount = 1;
        /// <summary>
        /// Space between elements
        /// </summary>
        private const string space = " ";
        /// <summary>
        /// if not all spaces can be filled ellipsis should be appended
        /// </summary>
        private const string ellipsis = "+";


        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        private static readonly VcaIntListToStringConverter instance = new VcaIntListToStringConverter();
        /// <summary>
        /// One shared instance serves every binding; the converter keeps no per-call state.
        /// </summary>
        public static VcaIntListToStringConverter Instance => instance;

        #region IValueConverter Members

        ///<inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null list gives UnsetValue, not an empty string.
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            List<int> val = value as List<int>;
            if (val == null)
            {
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                    "VcaIntListToStringConverter: Cannot convert this value '{0}' to string", value.GetType());
                return DependencyProperty.UnsetValue;
            }
            // A parameter that cannot be read keeps the default count of 1.
            int spaceCount = GetSpaceCount(parameter);
            // spaces must not exceed list length
            spaceCount = (spaceCount < val.Count) ? spaceCount : val.Count;
            // Clamping means a list shorter than the requested count is shown in full with no "+".
            return BuildText(val, spaceCount);
        }

        ///<inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                    "VcaIntListToStringConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// The parameter may be a string such as "2" or a boxed int. A boxed value of another
        /// numeric type fails the unboxing cast and the default is used.
        /// </summary>
        private int GetSpaceCount(object parameter)
        {
            int spaceCount = defaultSpaceCount;
            if (parameter == null)
            {
                return spaceCount;
            }

            string param = parameter as string;
            if (param != null)
            {
                // A failed TryParse sets the out value to 0, so a bad string shows no numbers,
                // only "+" when the list is not empty.
                if (!int.TryParse(param, out spaceCount))
                {
                    GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                      "VcaIntListToStringConverter: Parameter must specify the page size. \"" + parameter + "\" cannot be cast to int");
                }
            }
            else
            {
                try
                {
                    spaceCount = (int) (parameter);
                }
                catch (InvalidCastException)
                {
                    GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                      "VcaIntListToStringConverter: Parameter must specify the page size as a value that can be cast to int");
                }
                
            }
            return spaceCount;
        }

        private string BuildText(List<int> val, int spaceCount)
        {
            StringBuilder valueText = new StringBuilder();

            var array = val.ToArray();
            int count = array.Length;

            // True when some items are left out; they are marked by a single "+" appended with no
            // space. For example [3,7,9] with count 2 gives "3 7+".
            bool all = spaceCount < count;

            // Items are separated by a space, with none after the last one shown.
            for (int i = 0; i < spaceCount; i++)
            {
                valueText.Append(array[i]);
                if (i + 1 < spaceCount)
                {
                    valueText.Append(space);
                }
            }
            if (all)
                valueText.Append(ellipsis);
            return valueText.ToString();
        }
        #endregion IValueConverter Members

    }
}
