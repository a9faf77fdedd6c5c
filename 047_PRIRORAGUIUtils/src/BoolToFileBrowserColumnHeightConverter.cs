using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Controls;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    //converter for changing height of the live files browser column height taking into account scroll bar widths
    //The framework defines grid rows and columns as heights and widths and single (i.e not multidimensional) converters dont allow for anything other than dropping the first parameter!
    //Shell data contexts would be a better solution in a better world
    public class BoolToFileBrowserColumnHeightConverter : IValueConverter
    {
        /// <summary>
        /// Row height, in device-independent units, used when the row is shown.
        /// </summary>
        private const double GridRowStdHeight = 30;

        public BoolToFileBrowserColumnHeightConverter()
        {
        }

        #region IValueConverter Members

        public object Convert(Object value,
                              Type targetType,
                              Object parameter,
                              System.Globalization.CultureInfo culture)
        {
            //bools. unpack
            if (value is bool)
            {
                var showHeight = (bool)value;

                // False collapses the row to zero height rather than hiding it. The result is a
                // boxed double (30.0 or 0.0), so bind it to a double property.
                return showHeight ? GridRowStdHeight : 0;
            }
            
            GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, String.Format("BoolToFileBrowserColumnHeightConverter.Convert: Cannot convert non-bool value to double. value is {0}", value));                  
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(
            Object value,
            Type targetType,  //expected as a double
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            //this is a one way converter- shouldn't really be used in bindings
            GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, "BoolToFileBrowserColumnHeightConverter: ConvertBack not supported");                                   
            return DependencyProperty.UnsetValue;
        }
        #endregion IValueConverter Members
    }
}
