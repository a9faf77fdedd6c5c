/*
 * Passes a double gain through unchanged unless it is below -85.0, in which case negative infinity
 * is returned. Non-double input is logged through GuiTrace and gives UnsetValue, and ConvertBack
 * only logs.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class FaderGainConverter : IValueConverter
    {
        // Singleton 
        public FaderGainConverter() { }
        private static readonly FaderGainConverter s_instance = new FaderGainConverter();
        public static FaderGainConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The check is on the boxed type, so an int or float gain is rejected rather than
            // converted.
            if (value is double)
            {
                // The bound is exclusive: -85.0 stays -85.0, while -85.1 or -90.0 become negative
                // infinity.
                if (((double)value < -85.0)) return double.NegativeInfinity;
                else return value;
            }

            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "FaderGainConverter: Cannot convert non-double value to fader gain");
            return DependencyProperty.UnsetValue;
        }//Convert

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "FaderGainConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }//ConvertBack

        #endregion
    }//FaderGainConverter
}//PRIRORA-GUIUtils
