using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Turns a bool into a column width picked by the ConverterParameter, "DateTimeColumn" or
    /// "AllColumn"; true shows all columns.
    /// </summary>
    public class BoolToFileBrowserColumnWidthConverter : IValueConverter
    {
        private const string DateTimeColumnString = "DateTimeColumn";
        private const string AllColumnString = "AllColumn";

        private double DateTimeColumnWidth;
        private double AllColumnWidth;

        public BoolToFileBrowserColumnWidthConverter()
        {
        }

        /// <summary>
        /// With all columns shown the date column gets this minus AllColumnStdWidth, e.g. 300 - 200
        /// = 100, so keep it the larger of the two.
        /// </summary>
        public double DateTimeColumnStdWidth
        {
            get
            {
                return DateTimeColumnWidth;
            }
            set
            {
                DateTimeColumnWidth = value;
            }
        }

        /// <summary>
        /// Width given to the name and size columns when shown; they get 0 when the flag is false.
        /// </summary>
        public double AllColumnStdWidth
        {
            get
            {
                return AllColumnWidth;
            }
            set
            {
                AllColumnWidth = value;
            }
        }

        public Object Convert(Object value, Type targetType,
           Object parameter, CultureInfo culture)
        {			
            // The "as bool?" test accepts only a boxed bool, so null and any other type fall
            // through to the non-bool error path below.
            if (value as bool? != null)
            {
                //The value is a bool so we will look at the ConverterParameter to know
                //which width we are trying to adjust
                Boolean val = (Boolean)value;

                //We requested that we want the DateTime column width
                if (DateTimeColumnString == parameter as string)
                {
                    //If it's true it's because we want to see all file columns, so we shrink the datetime column
                    //if it's false it's because we don't need the datetime column so keep it standard here
                    return (val == false) ? DateTimeColumnStdWidth : DateTimeColumnStdWidth - AllColumnStdWidth;
                }
                //We requested that we want the File and Size columns width
                else if (AllColumnString == parameter as string)
                {
                    //If it's true it's because we want to see all file columns, so we keep all columns here
                    //if it's false it's because we don't need the file and size columns so give them no space at all
                    return (val == false) ? 0.0 : AllColumnStdWidth;
                }

                //The ConverterParameter is not a known column name, it's an error
                ConverterTraces.Source.TraceEvent(TraceEventType.Error, 0,
                                                  string.Format("BoolToFileBrowserColumnWidthConverter.Convert: Cannot convert non-string value to double. value is {0}", 
                                                  value));
                // UnsetValue makes the binding use the target's fallback or default width, so an
                // unknown parameter never yields a made-up width.
                return DependencyProperty.UnsetValue;
            }

            //We didn't manage to convert the value as a double, it's an error
            ConverterTraces.Source.TraceEvent(TraceEventType.Error, 0,
                                              string.Format("BoolToFileBrowserColumnWidthConverter.Convert: Cannot convert non-bool value to double. value is {0}", 
                                              value));
            return DependencyProperty.UnsetValue;
        }
		
		/// <summary>
		/// Column widths are never written back, so every reverse conversion is logged and left
		/// unset.
		/// </summary>
		public Object ConvertBack(Object value, Type targetType,
            Object parameter, CultureInfo culture)
        {
            //Converting back is not supported
            ConverterTraces.Source.TraceEvent(TraceEventType.Error, 0, "BoolToFileBrowserColumnWidthConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
