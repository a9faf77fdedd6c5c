/*
 * Formats a double gain as text and shows an infinite value as the infinity sign. Non-double input
 * is logged through GuiTrace and gives UnsetValue, and back conversion only logs.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class FaderGainToStringConverter : IValueConverter
    {
        // Singleton 
        public FaderGainToStringConverter() { }
        private static readonly FaderGainToStringConverter s_instance = new FaderGainToStringConverter();
        public static FaderGainToStringConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                // IsInfinity is true for both signs, so the negative infinity that
                // FaderGainConverter produces below -85.0 shows as a bare ∞ with no minus. Other
                // values use ToString with the current culture and default format, not the
                // binding's culture argument.
                if (double.IsInfinity((double)value)) return "∞";
                else return value.ToString();
            }

            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "FaderGainToStringConverter: Cannot convert non-double value to fader gain string");
            return DependencyProperty.UnsetValue;
        }//Convert

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "FaderGainToStringConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }//ConvertBack

        #endregion
    }//FaderGainToStringConverter
}//PRIRORA-GUIUtils
