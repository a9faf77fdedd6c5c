/*
 * Formats a fader value as a short min/max label. When ValueLabels has a named label, that label
 * is shown. Otherwise the value becomes a compact number with infinity symbols and a 'k' form for
 * thousands. A companion converter supplies the sign text and returns empty whenever a named label
 * would be shown, so sign and number can be bound side by side from the same inputs. Both
 * converters read the double in values[0] and an optional DisplayAs in values[1], and the label
 * converter also reads optional DisplayUnits in values[2].
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;
using static PRIRORA.DisplayUtils.ValueLabels;
using static PRIRORA.NetworkTypes.Constants.RealValueConstants;
using static PRIRORA.DisplayUtils.DisplayStrings.DisplayAsUnitsConverterExtensions;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class FaderMinMaxLabelConverter : IMultiValueConverter
    {
        private static readonly FaderMinMaxLabelConverter s_instance;
        public static FaderMinMaxLabelConverter Instance => s_instance;
        /// <summary>
        /// Invariant culture whose decimal point is replaced by 'k', so a number scaled to
        /// thousands prints as 1k25 instead of 1.25.
        /// </summary>
        private static readonly CultureInfo s_kCulture;

        static FaderMinMaxLabelConverter()
        {
            s_instance = new FaderMinMaxLabelConverter();

			// InvariantCulture is read-only, so a writable clone is needed before its number
			// format can change.
			s_kCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			s_kCulture.NumberFormat.NumberDecimalSeparator = "k";
        }

        public FaderMinMaxLabelConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FaderMinMaxLabelConverter: must have a value supplied");
                return DependencyProperty.UnsetValue;
            }

			// Unset inputs, as seen while bindings are still resolving, return UnsetValue without
			// logging.
			if (values[0] == DependencyProperty.UnsetValue)
				return DependencyProperty.UnsetValue;

            if (!(values[0] is double))
            {
                AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FaderMinMaxLabelConverter: Unsupported conversion type");
                return DependencyProperty.UnsetValue;
            }

            // Unless the converter parameter is boolean false, the value is later shown as its
            // absolute value.
            var input = (double)values[0];

            // Hi short label conversion
            if (values.Length > 1 && values[1] is DisplayAs)
            {
                var das = (DisplayAs)values[1];

                // A non-empty label replaces the number entirely, and otherwise the value is
                // adjusted before formatting. Units conversion is reached for any DisplayAs other
                // than Meterfader, including Fader at -85 or above, but only when values[2] holds
                // DisplayUnits.
                string displayText = ValueLabel(das, input);
                if (!string.IsNullOrEmpty(displayText))
                    return displayText;

                else
                {
                    // Fader values below -85 are shown as negative infinity
                    if (das == DisplayAs.Fader && input < -85)
                        input = Double.NegativeInfinity;

                    // Meter faders map pseudo-infinity to infinity
                    else if (das == DisplayAs.Meterfader)
                        input = MapPseudoInfinityToInfinity(input);

                    else if (values.Length > 2 && values[2] is DisplayUnits)
                    {
                        var du = (DisplayUnits)values[2];
                        // The return value is ignored, and the out argument overwrites input with
                        // the value in display units.
                        PRIRORA.DisplayUtils.DisplayStrings.DisplayAsUnitsConverterExtensions.GetDisplayValue(das, input, du, out input);
                    }
                }
            }
            
            // Return normalised value as instructed
            var inputYouWant = parameter is bool && (bool)parameter == false ? input : Math.Abs(input);

            // Fix for Infinite
            if (Double.IsInfinity(inputYouWant))
            {
                // In the default absolute mode -∞ becomes ∞, so '-∞' appears only when the
                // parameter is false. A Fader at -90 therefore shows '-∞' or '∞' depending on the
                // parameter.
                if (inputYouWant > 0)
                    return "∞";
                else
                    return "-∞";
            }

            // Every negative value kept by a false parameter lands here, so -1500 prints as
            // '-1500', and 12.345 prints as '12.35'. Whole thousands such as 2000 become '2k'
            // further on.
            if (inputYouWant < 100)
                return inputYouWant.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            
            if (inputYouWant < 1000)
                return inputYouWant.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);

            // User JIRA request - just show whole k if 1000 (easier to do a 'scan')
            if (inputYouWant % 1000 == 0)
                return (inputYouWant / 1000) + "k";

            // The comma before the point divides by 1000, and s_kCulture prints 'k' as the point,
            // so 123456 gives '123k5'.
            if (inputYouWant >= 100000)
                return inputYouWant.ToString("0,.0", s_kCulture);
            
            // Multiples of ten keep up to two digits after the k, so 1250 gives '1k25' and 2500
            // gives '2k5'.
            if (inputYouWant % 10 == 0)
                return inputYouWant.ToString("0,.0#", s_kCulture);

            // Remaining values, such as 1234, are written in full.
            return inputYouWant.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FaderMinMaxLabelConverter: ConvertBack not supported");
            return null;
        }
    }

    /// <summary>
    /// Shows nothing when the label converter would show named text, and otherwise delegates to
    /// ValueSignConverter. The private constructor leaves Instance as the only object.
    /// </summary>
    public class FaderMinMaxLabelValueSignConverter : IMultiValueConverter
    {
        private FaderMinMaxLabelValueSignConverter()
        {
        }

        private static readonly FaderMinMaxLabelValueSignConverter s_instance = new FaderMinMaxLabelValueSignConverter();
        public static FaderMinMaxLabelValueSignConverter Instance => s_instance;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FaderMinMaxLabelValueSignConverter: must have a value supplied");
                return DependencyProperty.UnsetValue;
            }

            if (values[0] == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            if (!(values[0] is double))
            {
                AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FaderMinMaxLabelValueSignConverter: Unsupported conversion type");
                return DependencyProperty.UnsetValue;
            }

            var input = (double)values[0];

            if (values.Length > 1 && values[1] is DisplayAs)
            {
                string labelText = ValueLabels.ValueLabel((DisplayAs)values[1], input);
                if (!string.IsNullOrEmpty(labelText))
                    return string.Empty;
            }

            // The raw input is passed, before any -85 or pseudo-infinity mapping that the label
            // converter applies.
            return ValueSignConverter.Instance.Convert(input, targetType, parameter, culture);            
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            AssistantSite.Default.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FaderMinMaxLabelValueSignConverter: ConvertBack not supported");
            return null;
        }
    }
}
