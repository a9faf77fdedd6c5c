/*
 * Turns text typed for a real-valued control into a RealValueEventArgs. ParseRealValue first tries
 * forms chosen by the DisplayAs mode, then infinity words when the travel range is unbounded, and
 * parses the string's digits as a plain number only if nothing matched. The value is then
 * converted to function units through GetFunctionValue and clamped to the travel range. A clamped
 * value still produces event args, but true is returned only for input already in range.
 */
using System;
using System.Text.RegularExpressions;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace DisplayUtils
{
    internal static class RealValueEventArgsParseHelper
    {
        #region Private Static Fields

        private static SeverityTraceSource trace = new SeverityTraceSource("RealValueEventArgsParseHelper");

        #endregion

        #region Internal Static Method

        /// <summary>
        /// valueEventArgs stays null when the text cannot be parsed or the unit conversion fails.
        /// </summary>
        internal static bool ParseRealValue(this string valueString, RealPrepareEventArgs prepareEventArgs, out RealValueEventArgs valueEventArgs)
        {
            valueEventArgs = null;
            bool rv = false;

            double? value;          // Null means we couldn't determine specific type of value entered in
            value = null;
            // Only ParseFrequency changes this, to 1000, and it applies solely in the plain
            // numeric parse below.
            double scale = 1;        // Scaling factor

            switch (prepareEventArgs.DisplayAs)
            {
                // 100 percent maps to -1.0 and 0 percent to 1.0, so "50" gives 1.0 + (-2.0 × 0.5)
                // = 0.0.
                case DisplayAs.PercentFullScale:
                    if (!ParsePercentage(valueString, -1.0, 1.0, out value))
                        return false;
                    break;

                // 100 percent maps to 0.0 and 0 percent to 1.0, so "25" gives 0.75.
                case DisplayAs.PercentGainUnity0dB:
                    if (!ParsePercentage(valueString, 0.0, 1.0, out value))
                        return false;
                    break;

                case DisplayAs.PercentNFHeadroom0dB:
                    if (!ParsePercentage(valueString, 0.0, 1.0, out value))
                        return false;
                    break;

                // Text without a colon leaves value null and falls through to the plain numeric
                // parse.
                case DisplayAs.Ratio:
                    if (!ParseRatio(valueString, out value))
                        return false;
                    break;

                case DisplayAs.FrequencyFreefieldMeters:
                    if (!ParseFrequency(valueString, prepareEventArgs, out value, ref scale))
                        return false;
                    break;

                // For this mode and the next two, text that does not match the word leaves value
                // null and is parsed as a number below.
                case DisplayAs.Decibels:
                    if (string.Equals(valueString, "Off", StringComparison.OrdinalIgnoreCase))
                        value = -10000.0;  // Off is -infinity even in linear domain
                    break;

                case DisplayAs.MilliSeconds:
                    if (string.Equals(valueString, "Infinity", StringComparison.OrdinalIgnoreCase))
                        value = int.MaxValue;
                    break;

                case DisplayAs.Samples:
                    if (string.Equals(valueString, "None", StringComparison.OrdinalIgnoreCase))
                        value = 1;
                    break;
            }

            if (value == null)
            {
                // Check for forcing of out of bounds value
                bool isHybridDBuV = (prepareEventArgs.DisplayAs == DisplayAs.HybridDBuV);
                // For HybridDBuV, a TravelMax above 1e11 or a TravelMin below -1e11 counts as
                // unbounded, and a match is then replaced by the finite value 1e12 or -1e12.
                if (double.IsPositiveInfinity(prepareEventArgs.TravelMax) ||
                    (isHybridDBuV && (prepareEventArgs.TravelMax > 100000000000)))
                {
                    value = MatchesInfinity(double.PositiveInfinity, valueString);
                    if (isHybridDBuV && (value != null))
                    {
                        value = 1000000000000;
                    }
                }

                if (value == null && (double.IsNegativeInfinity(prepareEventArgs.TravelMin) ||
                    (isHybridDBuV && (prepareEventArgs.TravelMin < -100000000000))))
                {
                    // Tried only when no positive match was made above.
                    value = MatchesInfinity(double.NegativeInfinity, valueString);
                    if (isHybridDBuV && (value != null))
                    {
                        value = -1000000000000;
                    }
                }
            }

            // If none of the special cases applied, go ahead and parse the value normally
            if (value == null)
            {
                try
                {
                    // Keeps digits, the culture's decimal separator and minus, so "12.5 ms" parses
                    // as 12.5; "1-2" becomes an invalid number and is rejected.
                    string onlyNumericCharacters = Regex.Replace(valueString, "[^" + Regex.Escape(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) + "0-9-]", "");
                    // Stripping can leave an empty or malformed string, which throws
                    // FormatException. With scale 1000, "2k" strips to "2" and becomes 2000.
                    value = double.Parse(onlyNumericCharacters) * scale;
                }
                catch (FormatException)        // Couldn't convert what was typed 
                {
                    return false;
                }
            }

            // Check for out of bounds values
            if (value != null && ((DisplayAsUnitsConverterExtensions.GetFunctionValue(prepareEventArgs.DisplayAs, (double)value, prepareEventArgs.DisplayUnits, out double functionValue ))))
            {
                // With TravelMax 100, input that converts to 150 yields args holding 100 and a
                // false result.
                if (functionValue < prepareEventArgs.TravelMin)
                {
                    functionValue = prepareEventArgs.TravelMin;
                }
                else if (functionValue > prepareEventArgs.TravelMax)
                {
                    functionValue = prepareEventArgs.TravelMax;
                }
                else
                {
                    rv = true;
                }

                valueEventArgs = new RealValueEventArgs(functionValue);
            }
            return rv;
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Matches the start of the input, ignoring case, against the current culture's text for
        /// that infinity, so trailing units after the word still match.
        /// </summary>
        private static double? MatchesInfinity(double infinity, string valueString)
        {
            string text = infinity.ToString();

            if (valueString.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
            {
                return infinity;
            }

            return null;
        }

        /// <summary>
        /// Keeps only digits and a literal '.' from the text before any '/', so a minus sign is
        /// dropped. The result runs linearly from zeroPercentValue at 0 to hundredPercentValue at
        /// 100 and is not limited to that span here.
        /// </summary>
        private static bool ParsePercentage(string valueString, double hundredPercentValue, double zeroPercentValue, out double? value)
        {
            value = null;

            // Strip away possible units
            int offset = valueString.IndexOf('/');
            string text = Regex.Replace((offset == -1) ? valueString : valueString.Substring(0, offset), "[^.0-9]", "");

            try
            {                
                double frac = double.Parse(text);
                value = zeroPercentValue + (hundredPercentValue - zeroPercentValue) * (frac / 100.0);
            }
            catch (FormatException)        // Couldn't convert what was typed 
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the right part's percentage share of "left:right", so "3:1" gives 100 × 1 / 4 =
        /// 25. Units on either side make double.Parse throw, and the input is rejected.
        /// </summary>
        private static bool ParseRatio(string valueString, out double? value)
        {
            value = null;
            int offset = valueString.IndexOf(':');

            // User didn't type colon, pretend they typed an integer, which would mean x:1 ratio
            if (offset == -1)
                return true;


            string leftText = valueString.Substring(0, offset);
            string rightText = valueString.Remove(0, offset + 1);

            try
            {
                double left = double.Parse(leftText);
                double right = double.Parse(rightText);
                value = 100.0*(right)/(left + right);
            }
            catch (FormatException)        // Couldn't convert what was typed to double
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// "Off" becomes TravelMin if it lies below ScaledMin, otherwise TravelMax if it lies above
        /// ScaledMax, and fails otherwise. Other text leaves value null for the plain parse and
        /// sets scale to 1000 when it contains "k" in either case.
        /// </summary>
        private static bool ParseFrequency(string valueString, RealPrepareEventArgs prepareEventArgs, out double? value, ref double scale)
        {
            if (string.Equals(valueString, "Off", StringComparison.OrdinalIgnoreCase))
            {
                if (prepareEventArgs.TravelMin < prepareEventArgs.ScaledMin)
                    value = prepareEventArgs.TravelMin;
                else
                if (prepareEventArgs.TravelMax > prepareEventArgs.ScaledMax)
                    value = prepareEventArgs.TravelMax;
                else
                {
                    value = null;
                    return false;
                }
            }
            else
            {
                if (valueString.ToLower().Contains("k")) 
                    scale = 1000.0;
                value = null;
            }
            return true;
        }

        #endregion
    }
}
