/*
 * Turns a signed number into a sign string for display: "+" for positive, "-" for negative and an
 * empty string for zero, for float, double and the signed integer types. Null, other types and
 * values with no sign are logged through GuiTrace and yield UnsetValue. The private constructor
 * leaves Instance as the only object.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class ValueSignConverter : IValueConverter
    {
        private ValueSignConverter() { }
        private static readonly ValueSignConverter s_instance = new ValueSignConverter();
        public static ValueSignConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "ValueSignConverter: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // The exact runtime type is compared, so unsigned integers, byte and decimal fall
            // through to the logged error.
            var type = value.GetType();

            if (type == typeof(float))
            {
                var valueFloat = (float)value;

                // Magnitudes under 0.000001 count as zero, so 0.0000004f gives an empty string
                // while -0.5f gives "-".
                if (Math.Abs(valueFloat) < 0.000001f)
                {
                    return string.Empty;
                }
                else if (valueFloat < 0f)
                {
                    return "-";
                }
                else if (valueFloat > 0f)
                {
                    return "+";
                }
            }
            else if (type == typeof(double))
            {
                var valueDouble = (double)value;

                // This applies the same tolerance as the float branch, in double precision.
                if (Math.Abs(valueDouble) < 0.000001)
                {
                    return string.Empty;
                }
                else if (valueDouble < 0.0)
                {
                    return "-";
                }
                else if (valueDouble > 0.0)
                {
                    return "+";
                }
            }
            else if (type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(sbyte))
            {
                // Every listed integer type fits in a long, so the widening cannot overflow, and
                // zero is tested exactly, with no tolerance.
                var valueLong = System.Convert.ToInt64(value);

                if (valueLong == 0)
                {
                    return string.Empty;
                }
                else if (valueLong < 0)
                {
                    return "-";
                }
                else if (valueLong > 0)
                {
                    return "+";
                }
            }

            // This is also reached when a float or double is NaN, which is neither near zero,
            // negative nor positive.
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "ValueSignConverter: Cannot find the sign of the value");
            return DependencyProperty.UnsetValue;
        }//Convert

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "ValueSignConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }//ConvertBack
        #endregion
    }//ValueSignConverter
}//PRIRORA-GUIUtils
