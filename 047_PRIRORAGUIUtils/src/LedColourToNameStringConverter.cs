/*
 * Turns an LedColourType value into a display name for one-way bindings and exposes one shared
 * instance through Instance. Each listed member maps to a fixed English word, mostly its own name.
 * Anything else, whether a value of another type or a numeric value with no matching case, is
 * logged through GuiTrace and gives UnsetValue.
 */
using GUIUtils;
using PRIRORA.NetworkTypes;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class LedColourToNameStringConverter : IValueConverter
    {
        // Singleton 
        public LedColourToNameStringConverter() { }
        private static readonly LedColourToNameStringConverter s_instance = new LedColourToNameStringConverter();
        public static LedColourToNameStringConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The pattern test also fails for null, so null goes straight to the logged error.
            if (value is LedColourType)
            {
                LedColourType status = (LedColourType)value;

                // A value cast from an integer that has no case here leaves the switch without
                // returning and reaches the logged error below.
                switch (status)
                {
                    case LedColourType.NotSet:
                        // NotSet is the one member shown as a different word rather than its own
                        // name.
                        return "None";
                    case LedColourType.White:
                        return "White";
                    case LedColourType.Red:
                        return "Red";
                    case LedColourType.Green:
                        return "Green";
                    case LedColourType.Blue:
                        return "Blue";
                    case LedColourType.Cyan:
                        return "Cyan";
                    case LedColourType.Magenta:
                        return "Magenta";
                    case LedColourType.Yellow:
                        return "Yellow";
                    case LedColourType.Orange:
                        return "Orange";
                    case LedColourType.Purple:
                        return "Purple";
                    case LedColourType.LightGreen:
                        // The two Light members get a space inserted, which their identifiers
                        // cannot hold.
                        return "Light Green";
                    case LedColourType.Pink:
                        return "Pink";
                    case LedColourType.LightBlue:
                        return "Light Blue";
                    case LedColourType.Black:
                        return "Black";
                }
            }

            // The log text uses the name ColorNameConverter, so search for that when tracing
            // failures from this class.
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "ColorNameConverter: Cannot convert value to a colour name.");
            return DependencyProperty.UnsetValue;
        }//Convert

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "ColorNameConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }//ConvertBack

        #endregion
    }//LedColourToNameStringConverter
}//PRIRORA-GUIUtils
