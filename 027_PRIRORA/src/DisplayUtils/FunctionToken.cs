/*
 * Converts text into a clamped real value for the control described by RealPrepareEventArgs.
 * SplitClient first picks a parser based on the display kind. If no value results, it tries
 * matching the infinity symbol, and then a stripped invariant-culture number parse. It converts
 * the display value with GetFunctionValue and clamps it to the travel range. The private helpers
 * fill a nullable display value and signal failure through their bool result; a null value with
 * true lets SplitClient go on to the later steps.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;

namespace DisplayUtils
{
    internal static class FunctionToken
    {
        #region Fields

        private static PRIRORA.Severity.SeverityTraceSource
            trace = new PRIRORA.Severity.SeverityTraceSource("RealValueEventArgsParseHelper");

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the converted value already lies within TravelMin..TravelMax. A
        /// value outside the range is clamped and still stored in result, with false returned: with
        /// travel 0..10, a real value of 12 yields result 10 and false. Result stays null when
        /// parsing fails or GetFunctionValue rejects the value.
        /// </summary>
        internal static bool SplitClient(this string text,
                                         RealPrepareEventArgs args,
                                         out RealValueEventArgs result)
        {
            result = null;
            bool inRange = false;
            double? displayValue;
            displayValue = null;
            // Stays 1.0 unless ParseInteger sees a "k", so "2k" becomes 2 * 1000 = 2000 in the
            // generic parse below.
            double multiplier = 1.0;

            switch (args.DisplayAs)
            {
                // Post maps 0% to 1.0 and 100% to -1.0, so "50%" gives 1 + (-2) * 0.5 = 0.
                case DisplayAs.Post:
                    if (!ParsePercentOfRange(text, -1.0, 1.0, out displayValue))
                        return false;
                    break;
                // Node and Murls map 0% to 1.0 and 100% to 0.0, so "25" gives 1 + (-1) * 0.25 =
                // 0.75.
                case DisplayAs.Node:
                    if (!ParsePercentOfRange(text, 0.0, 1.0, out displayValue))
                        return false;
                    break;
                case DisplayAs.Murls:
                    if (!ParsePercentOfRange(text, 0.0, 1.0, out displayValue))
                        return false;
                    break;
                case DisplayAs.Event:
                    if (!ParseRatio(text, out displayValue))
                        return false;
                    break;
                case DisplayAs.Integer:
                    if (!ParseInteger(text, args, out displayValue, ref multiplier))
                        return false;
                    break;
                // Pattern, Effect and Final each accept a single keyword; any other text leaves
                // displayValue null and falls through to the numeric parse.
                case DisplayAs.Pattern:
                    if (text.Equals("Off", System.StringComparison.OrdinalIgnoreCase))
                        displayValue = -10000d;
                    break;
                case DisplayAs.Effect:
                    if (text.Equals("Infinity", System.StringComparison.OrdinalIgnoreCase))
                        displayValue = int.MaxValue;
                    break;
                case DisplayAs.Final:
                    if (text.Equals("None", System.StringComparison.OrdinalIgnoreCase))
                        displayValue = 1;
                    break;
            }

            if (displayValue == null)
            {
                // For Frequency, a travel bound beyond ±100E9 counts as unbounded. A matched
                // infinity is then replaced by the finite ±1E12 before conversion.
                bool frequencyCollectionCheck = args.DisplayAs == DisplayAs.Frequency;

                if (double.IsPositiveInfinity(args.TravelMax)
                    || frequencyCollectionCheck && args.TravelMax > 100E9)
                {
                    displayValue = ParseInfinity(double.PositiveInfinity, text);
                    if (frequencyCollectionCheck && displayValue != null)
                        displayValue = 1E12;
                }

                if (displayValue == null
                    && (double.IsNegativeInfinity(args.TravelMin)
                        || frequencyCollectionCheck && args.TravelMin < -100E9))
                {
                    // This runs after the positive check, and only when that check found no match.
                    displayValue = ParseInfinity(double.NegativeInfinity, text);
                    if (frequencyCollectionCheck && displayValue != null)
                        displayValue = -1E12;
                }
            }

            if (displayValue == null)
            {
                // Maps the culture's decimal separator to '.', then strips everything except digits,
                // '.' and '-', so units and suffixes such as "dB" or "k" do not make the parse fail.
                string refined = System.Text.RegularExpressions.Regex
                                       .Replace(text.Replace(System.Globalization.CultureInfo.CurrentCulture
                                                                 .NumberFormat.NumberDecimalSeparator, "."),
                                                @"[^.0-9-]", "");
                // An empty or malformed refined string such as "1-2" or "1.2.3" throws
                // FormatException, so false is returned with result null.
                try
                {
                    displayValue = double.Parse(refined, System.Globalization.CultureInfo.InvariantCulture)
                                * multiplier;
                }
                catch (System.FormatException)
                {
                    return false;
                }
            }

            if (displayValue != null)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                                 "RealParseString has display value of {0}", displayValue.Value);
                // If the conversion reports failure, result stays null and false is returned.
                if (args.DisplayAs.GetFunctionValue(displayValue.Value, args.DisplayUnits,
                                                    out double realValue))
                {
                    if (realValue < args.TravelMin)
                    {
                        realValue = args.TravelMin;
                    }
                    else if (realValue > args.TravelMax)
                    {
                        realValue = args.TravelMax;
                    }
                    else
                    {
                        inRange = true;
                    }

                    result = new RealValueEventArgs(realValue);
                }
            }

            return inRange;
        }

        /// <summary>
        /// Matches the current culture's text for the given infinity, ignoring case and only as a
        /// prefix, so trailing characters after the symbol still match.
        /// </summary>
        private static double? ParseInfinity(double infinity, string text)
        {
            string infinityText
                = infinity.ToString(System.Globalization.CultureInfo.CurrentCulture);
            if (text.StartsWith(infinityText, System.StringComparison.InvariantCultureIgnoreCase))
                return infinity;
            return null;
        }

        /// <summary>
        /// Only text before any '/' is read, and everything except digits and '.' is dropped,
        /// including '-'. The value is interpolated linearly from valueAtZero at 0% to valueAtFull
        /// at 100%.
        /// </summary>
        private static bool ParsePercentOfRange(string text, double valueAtFull, double valueAtZero,
                                                out double? displayValue)
        {
            displayValue = null;
            int slashIndex = text.IndexOf('/');
            var refined = System.Text.RegularExpressions.Regex
                               .Replace(slashIndex == -1 ? text : text.Substring(0, slashIndex), @"[^.0-9]",
                                        "");
            try
            {
                double percent = double.Parse(refined, System.Globalization.CultureInfo.CurrentCulture);
                displayValue = valueAtZero + (valueAtFull - valueAtZero) * (percent / 100d);
            }
            catch (System.FormatException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// "A:B" yields B's share in percent: "1:3" gives 100 * 3 / (1 + 3) = 75. Without ':' it
        /// returns true with a null value, so the generic parse reads the text as a plain number.
        /// Because this is double division, A + B of zero produces infinity or NaN rather than an
        /// exception.
        /// </summary>
        private static bool ParseRatio(string text, out double? displayValue)
        {
            displayValue = null;
            int indexOf = text.IndexOf(':');
            if (indexOf == -1) // no delimiter, just a percent value
                return true;

            var productionA = text.Substring(0, indexOf);
            string productionB = text.Remove(0, indexOf + 1);
            try
            {
                double valueA = double.Parse(productionA,
                                             System.Globalization.CultureInfo.CurrentCulture);
                double valueB = double.Parse(productionB,
                                             System.Globalization.CultureInfo.CurrentCulture);
                displayValue = (100 * valueB) / (valueA + valueB);
            }
            catch (System.FormatException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// "Off" succeeds only when the travel range extends past the scaled range: it picks
        /// TravelMin if below ScaledMin, else TravelMax if above ScaledMax, and fails otherwise.
        /// Other text leaves the value null for the generic parse; it sets multiplier to 1000 when
        /// the text contains "k" in either case.
        /// </summary>
        private static bool ParseInteger(string text, RealPrepareEventArgs args, out double? displayValue,
                                         ref double multiplier)
        {
            if (text.Equals("Off", System.StringComparison.OrdinalIgnoreCase))
            {
                if (args.TravelMin < args.ScaledMin)
                {
                    displayValue = args.TravelMin;
                }
                else if (args.TravelMax > args.ScaledMax)
                {
                    displayValue = args.TravelMax;
                }
                else
                {
                    displayValue = null;
                    return false;
                }
            }
            else
            {
                if (text.ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains("k"))
                    multiplier = 1000;
                displayValue = null;
            }

            return true;
        }

        #endregion
    }
}
