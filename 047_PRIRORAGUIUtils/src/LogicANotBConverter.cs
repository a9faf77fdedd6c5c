/*
 * Computes A and not B over a two-value multi-binding, giving true only when the first value is
 * true and the second is false, and exposes one shared instance through Instance.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class LogicANotBConverter : IMultiValueConverter
    {
        // Singleton
        public LogicANotBConverter() { }
        private static readonly LogicANotBConverter s_instance = new LogicANotBConverter();
        public static LogicANotBConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = false;

            // Null input, or any count other than exactly two, returns false.
            if (values != null && values.Length == 2)
            {
                // OfType keeps the order, so bools[0] comes from values[0]. A non-bool such as
                // UnsetValue leaves fewer than two entries, and the result stays false with
                // nothing logged.
                var bools = values.OfType<bool>().ToList();
                
                if (bools.Count() == 2)
                {
                    var a = bools[0];
                    var b = bools[1];
                    if (a && !b)
                    {
                        result = true;
                    }
                }
            }//if(values && values.Length == 2)

            return result;
        }//Convert

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "LogicANotBConverter: ConvertBack not supported");
            return null;
        }
        #endregion
    }
}
