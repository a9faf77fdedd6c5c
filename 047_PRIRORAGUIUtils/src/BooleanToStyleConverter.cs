using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Controls;
using System.Globalization;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    //converter for triggering the style in a FrameworkElement based on a boolean value
    public class BooleanToStyleConverter: IValueConverter
    {
        //false style is the default
        public Style TrueStyle { get; set; }
        /// <summary>
        /// Either style may be left unset; a null style then clears the target's style.
        /// </summary>
        public Style FalseStyle { get; set; }
        
        public BooleanToStyleConverter()
        {
        }

        #region IValueConverter Members

        public object Convert(Object value,
                              Type targetType,
                              Object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // Non-bool input, including null, traces and gives UnsetValue so the element keeps its
            // default style.
            if (value is bool)
            {
                var asBool = (bool)value;
                if (!asBool) return FalseStyle;
                return TrueStyle;
            }
            
            GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, String.Format("BooleanToStyleConverter.Convert: Cannot convert non-bool value to Style. value is {0}", value));                  
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(
            Object value,
            Type targetType,  //expected as a Style
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            //this is a one way converter- shouldn't really be used in bindings
            GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, "BooleanToStyleConverter: ConvertBack not supported");                                   
            return DependencyProperty.UnsetValue;
        }
        #endregion IValueConverter Members
    }
}
