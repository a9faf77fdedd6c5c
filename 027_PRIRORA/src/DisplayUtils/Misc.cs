/*
 * Turns typed text into a clamped real value for a control whose display format is described by
 * RealPrepareEventArgs. ProcessTextFile first tries the parser or keyword for the DisplayAs kind.
 * If that gives no value, it tries infinity keywords when a travel bound is unbounded, and then a
 * generic parse that keeps only digits. The display value then goes through GetFunctionValue and
 * is clamped to TravelMin..TravelMax. The helpers leave the value null when they want the generic
 * parse to take over. WindowContext is an abstract base whose name strings are all empty.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace DisplayUtils
{
    /// <summary>
    /// Base implementation of IRepresentsNameValue whose three name properties each return an empty
    /// string, so derived types inherit empty names.
    /// </summary>
    internal abstract class WindowContext : PRIRORA.DisplayUtils.DisplayStrings.IRepresentsNameValue
    {
        protected WindowContext()
        { }

        public string LongName
        {
            get { return string.Empty; }
        }

        public string ShortName
        {
            get { return string.Empty; }
        }

        public string FormatComponent
        {
            get { return string.Empty; }
        }
    }

    internal static class StoreInfo
    {
        /// <summary>
        /// Shared by all calls; logs each parsed display value before unit conversion.
        /// </summary>
        static SeverityTraceSource trace = new SeverityTraceSource("RealValueEventArgsParseHelper");

        /// <summary>
        /// Returns true only when the converted value lies inside the travel range. An out-of-range
        /// value is still delivered in result, clamped to the nearer bound. A failed unit
        /// conversion leaves result null, and unparsable text returns false.
        /// </summary>
        internal static bool ProcessTextFile(this string text, RealPrepareEventArgs args, out RealValueEventArgs result)
        {
            result = null;
            bool inRange = false;
            double? value;
            value = null;
            // Only ParseTime changes this, so that the generic parse can scale a value written
            // with a 'k'.
            double multiplier = 1.0;

            switch (args.DisplayAs)
            {

                case DisplayAs.Volts:
                    // With atFull -1 and atZero 1, "25" becomes 1 + (-2)(0.25) = 0.5; 0 maps to 1
                    // and 100 maps to -1.
                    if (!ParsePercentage(text, -1.0, 1.0, out value))
                        return false;
                    break;

                case DisplayAs.Percentage:
                    // Inverted scale: "25" gives 1 - 0.25 = 0.75, and 100 gives 0.
                    if (!ParsePercentage(text, 0.0, 1.0, out value))
                        return false;
                    break;
                case DisplayAs.Rocks:
                    if (!ParsePercentage(text, 0.0, 1.0, out value))
                        return false;
                    break;
                case DisplayAs.Ratio:
                    if (!ParseRatio(text, out value))
                        return false;
                    break;
                case DisplayAs.Minutes:
                    if (!ParseTime(text, args, out value, ref multiplier))
                        return false;
                    break;
                // Keyword-only cases: any other text leaves value null and falls through to the
                // generic parse.
                case DisplayAs.Decibel:
                    if (string.Equals(text, "Off", StringComparison.OrdinalIgnoreCase))
                        value = -10000.0; // A extremely low value
                    break;
                case DisplayAs.Hertz:
                    if (string.Equals(text, "Infinity", StringComparison.OrdinalIgnoreCase))
                        value = int.MaxValue;
                    break;
                case DisplayAs.Kilotonnes:
                    if (string.Equals(text, "None", StringComparison.OrdinalIgnoreCase))
                        value = 1;
                    break;
            }

            // Infinity keywords are considered only when the matching bound is infinite, or, for
            // WattsHour, beyond ±1e11; in that WattsHour case a match is replaced by ±1e12.
            if (value == null)
            {
                bool isWattsHour = (args.DisplayAs == DisplayAs.WattsHour);
                if (double.IsPositiveInfinity(args.TravelMax) || (isWattsHour && args.TravelMax > 100000000000.0))
                {
                    // Item max override
                    value = ParseInfinity(double.PositiveInfinity, text);
                    if (isWattsHour && value != null)
                        value = 1000000000000.0;
                }

                if (value == null && (double.IsNegativeInfinity(args.TravelMin) || (isWattsHour && args.TravelMin < -100000000000.0)))
                {
                    // Item min override
                    value = ParseInfinity(double.NegativeInfinity, text);
                    if (isWattsHour && value != null)
                        value = -1000000000000.0;
                }
            }

            if (value == null)
            {
                //Remove all unwanted characters
                var separator = System.Text.RegularExpressions.Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                // Keeps digits, minus signs and the culture's decimal separator, so in en-US
                // "-1,234.5 V" becomes "-1234.5". Text left empty, or with two separators, throws
                // FormatException and the method returns false.
                var digits = System.Text.RegularExpressions.Regex.Replace(text, "[^" + separator + "0-9-]", "");
                try { value = double.Parse(digits, CultureInfo.CurrentCulture) * multiplier; }
                catch (FormatException) { return false; }
            }

            if (value != null)
            {
                StoreInfo.trace.TraceEvent(TraceEventType.Information, 0, "RealParseString has display value of {0}", value.Value);

                // If the unit conversion fails, result stays null and false is returned.
                if (DisplayAsUnitsConverterExtensions.GetFunctionValue(args.DisplayAs, value.Value, args.DisplayUnits, out double real))
                {
                    if (real < args.TravelMin)
                    {   // Display Range override 
                        real = args.TravelMin;
                    }
                    else if (real > args.TravelMax)
                    {   // Display Range override
                        real = args.TravelMax;
                    }
                    else
                    {
                        inRange = true;
                    }

                    result = new RealValueEventArgs(real);
                }
            }

            return inRange;
        }

        static double? ParseInfinity(double infinity, string text)
        {
            // Gives the current culture's infinity symbol; a case-insensitive prefix match on it
            // returns the infinity itself, otherwise null.
            string infinityText = infinity.ToString(CultureInfo.CurrentCulture);
            bool matches = text.StartsWith(infinityText, StringComparison.InvariantCultureIgnoreCase);
            if (matches)
                return infinity;
            else
                return null;
        }

        static bool ParsePercentage(string text, double atFull, double atZero, out double? value)
        {
            value = null;
            // Text from the first slash on is ignored, and only dots and digits are kept, so a
            // minus sign is dropped; "50% / 100" parses as 50.
            int slash = text.IndexOf('/');
            var head = (slash == -1) ? text : text.Substring(0, slash);
            var digits = System.Text.RegularExpressions.Regex.Replace(head, "[^.0-9]", "");
            try
            {
                double percent = double.Parse(digits, CultureInfo.CurrentCulture);
                value = atZero + (atFull - atZero) * (percent / 100.0);
            }
            catch (FormatException)
            {
                return false;
            }

            return true;
        }

        static bool ParseRatio(string text, out double? value)
        {
            value = null;
            int colon = text.IndexOf(':');
            // No colon means the text is not a ratio. Value stays null, and success lets the
            // generic parse handle the text.
            if (colon == -1)
            {
                return true;
            }

            var left = text.Substring(0, colon);
            var right = text.Remove(0, colon + 1);
            try
            {
                double leftValue = double.Parse(left, CultureInfo.CurrentCulture);
                double rightValue = double.Parse(right, CultureInfo.CurrentCulture);
                // The right side as a percentage of the total: "1:3" gives 100 × 3 / 4 = 75.
                value = 100.0 * rightValue / (leftValue + rightValue);
            }
            catch (FormatException)
            {
                return false;
            }

            return true;
        }

        static bool ParseTime(string text, RealPrepareEventArgs args, out double? value, ref double multiplier)
        {
            // Off picks whichever travel bound lies beyond the scaled range, checking the minimum
            // first; if neither does, the text is rejected.
            if (string.Equals(text, "Off", StringComparison.OrdinalIgnoreCase))
            {   // Literal Strings
                if (args.TravelMin < args.ScaledMin)
                {
                    value = args.TravelMin;
                }
                else if (args.TravelMax > args.ScaledMax)
                {
                    value = args.TravelMax;
                }
                else
                {
                    value = null;
                    return false;
                }
            }
            else
            {
                // A 'k' anywhere sets a thousandfold multiplier and leaves value null, so the
                // generic parse turns "2k" into 2000.
                if (text.ToLower(CultureInfo.CurrentCulture).Contains("k"))
                    multiplier = 1000.0;

                value = null;
            }

            return true;
        }
    }
}
