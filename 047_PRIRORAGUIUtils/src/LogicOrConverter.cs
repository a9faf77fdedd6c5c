/*
 * Ors together all bool values of a multi-binding and gives true when any of them is true. Values
 * that are not bool are skipped, and null or empty input gives false.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class LogicOrConverter : IMultiValueConverter
    {
        // Singleton
        public LogicOrConverter() { }
        /// <summary>
        /// This is one shared instance; the type holds no state.
        /// </summary>
        public static LogicOrConverter Instance { get; } = new LogicOrConverter();

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = false;

            if (values != null)
            {
                // For example, true alongside UnsetValue still gives true, since only the bool
                // entries are examined.
                if (values.OfType<bool>().Any(item => item.Equals(true)))
                {
                    result = true;
                }
            }//if(values)

            return result;
        }//Convert

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "LogicOrConverter: ConvertBack not supported");
            return null;
        }
        #endregion
    }
}
