/*
 * Turns a fill proportion and two lengths into a Thickness for WPF multi-bindings, where only the
 * bottom margin changes. The margin is the gap between the two lengths, scaled by the proportion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    ///   Input: SignalMeterFillProportion, MaxThickness, MinLength as double
    ///   Output: SignalMeter Thickness
    /// </summary>
    public class PhaseMeterLevelProportionConverter : IMultiValueConverter
    {
        private static readonly PhaseMeterLevelProportionConverter s_instance = new PhaseMeterLevelProportionConverter();
        
        public static PhaseMeterLevelProportionConverter Instance { get { return s_instance; } }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null) throw new ArgumentNullException("values");

            if (values.Length == 3 && 
                values[0] is double && values[1] is double && values[2] is double)
            {
                double proportion = (double)values[0];
                double highthickness = (double)values[1];
                double minLength = (double)values[2];

                // The bottom margin ranges from 0 to diff. For example, 100 and 20 give diff 80,
                // so a proportion of 0.5 gives a bottom margin of 40.
                double diff = highthickness - minLength;

                // Negative proportions clamp to an empty margin, and proportions above 1 clamp to
                // the full diff.
                if (proportion < 0.0)
                    return new Thickness(0);

                if (proportion > 1)
                    return new Thickness(0, 0, 0, diff);

                return new Thickness(0, 0, 0, diff * proportion);
            }

            // Reached when the count or the types are wrong, for example when a binding has not
            // resolved yet. The bar then shows no margin instead of failing.
            return new Thickness(0);;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
