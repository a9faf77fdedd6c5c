/*
 * Computes grid column widths for a file list from two flags: whether a check box column is shown
 * and whether a scroll bar is shown. A binding passes both flags as values and names the target
 * column in the converter parameter, so one instance serves both columns. The date-time column
 * collapses to zero when the scroll bar shows; otherwise it gives up the check box's width when
 * that column is visible, so the two columns together stay at the date-time standard width. Any
 * unexpected input is logged and yields UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Controls;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    //converter for changing width of the live files browser columns definitions taking into account scroll bar widths
    public class BoolToLiveFileBrowserColumnWidthConverter : IMultiValueConverter
    {
        /// <summary>
        /// Width of the date-time column in pixels when no check box is shown; set by whoever
        /// creates the converter.
        /// </summary>
        public double DateTimeColumnStdWidth { get; set; }
        /// <summary>
        /// Only the numeric Value of this length is used, whatever its unit type.
        /// </summary>
        public GridLength CheckBoxColumnStdWidth { get; set; }

        private const string DateTimeColumnString = "DateTimeColumn";
        private const string CheckBoxColumnString = "CheckBoxColumn";

        public BoolToLiveFileBrowserColumnWidthConverter()
        {
        }

        #region IMultiValueConverter Members

        /// <summary>
        /// Expects at least two values, the check box flag first and the scroll bar flag second; a
        /// shorter array makes the indexing throw.
        /// </summary>
        public object Convert(Object[] values,
                              Type targetType,
                              Object parameter,
                              System.Globalization.CultureInfo culture)
        {
            //two bools expected

            if (values[0] is bool)
            {
                var showCheckBox = (bool)values[0];
                if (values[1] is bool)
                {
                    var showScrollBar = (bool)values[1];

                    //parameters are strings "DateTimeColumn" or "CheckBoxColumn" depending on what converter is being bound to
                    var columnName = parameter as string;
                    if (columnName != null)
                    {
                        switch(columnName)
                        {
                            case DateTimeColumnString:
                            {
                                if (showScrollBar)
                                    return new GridLength(0);
                                    
                                // Example: with DateTimeColumnStdWidth 120 and a check box width
                                // of 20, showing the check box gives 100 and hiding it gives 120;
                                // either way the result is a pixel GridLength.
                                return new GridLength(showCheckBox ? DateTimeColumnStdWidth - CheckBoxColumnStdWidth.Value : DateTimeColumnStdWidth);                            
                            }
                            case CheckBoxColumnString:
                            {
                                return new GridLength(showCheckBox ? CheckBoxColumnStdWidth.Value : 0);
                            }
                            default:
                            {
                                GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, String.Format("BoolToFileBrowserColumnWidthConverter.Convert: Cannot convert non-string value to GridLength. value is {0}", parameter));                  
                                return DependencyProperty.UnsetValue;
                            }
                        }
                    }

                }
            }

            // Reached when either value is not a bool or the parameter is not a string.
            GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, String.Format("BoolToFileBrowserColumnWidthConverter.Convert: Cannot convert the values array to GridLength. Values array is {0}", values));                  
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(
            Object value,
            Type[] targetTypes,  //expected as a GridLength and double
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            //this is a one way converter- shouldn't really be used in bindings
            GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, "BoolToFileBrowserColumnWidthConverter: ConvertBack not supported");                                   
            // One UnsetValue for each of the two bound sources.
            return new object[]{DependencyProperty.UnsetValue, DependencyProperty.UnsetValue};                
        }
        #endregion IMultiValueConverter Members
    }
}
