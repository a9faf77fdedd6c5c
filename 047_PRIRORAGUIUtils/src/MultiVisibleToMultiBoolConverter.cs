/*
 * Maps each value of a multi-binding to a bool and returns the results as an array in the same
 * order. A bool is kept as it is, and a Visibility counts as true only when it is Visible. A
 * single value that is unset or of another type makes the whole result UnsetValue.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class MultiVisibleToMultiBoolConverter : IMultiValueConverter
    {
        // Singleton 
        public MultiVisibleToMultiBoolConverter() { }
        private static readonly MultiVisibleToMultiBoolConverter s_instance = new MultiVisibleToMultiBoolConverter();
        public static MultiVisibleToMultiBoolConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // GetLength(0) of a one-dimensional array equals its Length.
            var length = value.GetLength(0);

            var resultArray = new object[length];

            for (var i = 0; i < length; i++)
            {
                var item = value[i];

                // Hidden and Collapsed both map to false. An UnsetValue item returns UnsetValue at
                // once without logging, whereas any other type, null included, is logged with its
                // index first.
                if (item is bool)
                    resultArray[i] = (bool)item;
                else if (item is Visibility)
                    resultArray[i] = (Visibility)value[i] == Visibility.Visible;
                else if (item == DependencyProperty.UnsetValue)
                    return DependencyProperty.UnsetValue;
                else
                {
                    GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "MultiVisibleToMultiBoolConverter: value[{0}] should be a bool or Visibility", i);
                    return DependencyProperty.UnsetValue;
                }
            }//for

            return resultArray;
        }//Convert

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "MultiVisibleToMultiBoolConverter: ConvertBack not supported");
            return null;
        }//ConvertBack

        #endregion
    }//MultiVisibleToMultiBoolConverter
}//PRIRORA-GUIUtils
