namespace DisplayUtils {
    using System;
    using System.Globalization;
    using PRIRORA.DisplayUtils.DisplayStrings;
    using PRIRORA.NetworkTypes;

    #region Internal Types

    internal abstract class NameValueBase : PRIRORA.DisplayUtils.DisplayStrings.IRepresentsNameValue {
        #region Construction


        protected NameValueBase() { }

        #endregion

        #region IRepresentsNameValue

        public string LongName { get { return string.Empty; } }

        public string ShortName { get { return string.Empty; } }

        public string FormatComponent { get { return string.Empty; } }

        #endregion
    } //class NameValueBase

    #endregion

    #region Internal Methods

    internal static class RealValueEventArgsParseHelper {
        private static PRIRORA.Severity.SeverityTraceSource traceSource = new PRIRORA.Severity.SeverityTraceSource("RealValueEventArgsParseHelper");

        #region Attach

        internal static bool TryParseRealValue(this string text,
                                               RealPrepareEventArgs args,
                                               out RealValueEventArgs result) {
            result = null;
            bool inRange = false;
            double? displayValue = null;

            double multiplier = 1.0;

            switch(args.DisplayAs) {
                case DisplayAs.PercentBipolar           : if (!ParsePercent(text, -1.0, 1.0, out displayValue)) return false; break;
                case DisplayAs.Percent                  : if (!ParsePercent(text, 0.0, 1.0, out displayValue)) return false; break;
                case DisplayAs.Decibels                 : if (!ParsePercent(text, 0.0, 1.0, out displayValue)) return false; break;

                case DisplayAs.Ratio                    : if (!ParseRatio(text, out displayValue)) return false; break;

                // Edge conditions
                case DisplayAs.Frequency                : if (!ParseFrequency(text, args, out displayValue, ref multiplier)) return false; break;
                case DisplayAs.Integer                  : if (string.Equals(text, "Off", StringComparison.OrdinalIgnoreCase)) displayValue = -10000.0; break;
                case DisplayAs.Thousands                : if (string.Equals(text, "Infinity", StringComparison.OrdinalIgnoreCase)) displayValue = Int32.MaxValue; break;
                case DisplayAs.Cents                    : if (string.Equals(text, "None", StringComparison.OrdinalIgnoreCase)) displayValue = 1.0; break;
            }

            if (displayValue == null) {
                bool isSeconds = args.DisplayAs == DisplayAs.Seconds;
                if (double.IsPositiveInfinity(args.TravelMax) || (isSeconds && args.TravelMax > 100000000000.0)) {
                    displayValue = MatchInfinity(double.PositiveInfinity, text);
                    if (isSeconds && displayValue != null)
                        displayValue = 1000000000000.0;
                }
                if (displayValue == null && (double.IsNegativeInfinity(args.TravelMin) || (isSeconds && args.TravelMin < -100000000000.0))) {
                    displayValue = MatchInfinity(double.NegativeInfinity, text);
                    if (isSeconds && displayValue != null)
                        displayValue = -1000000000000.0;
                }
            }

            if (displayValue == null) {
                string digits = System.Text.RegularExpressions.Regex.Replace(text, "[^" + System.Text.RegularExpressions.Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + "0-9-]", "");
                try {
                    displayValue = double.Parse(digits, System.Globalization.CultureInfo.CurrentCulture) * multiplier;
                } catch (FormatException) {
                    return false;
                }
            }

            if (displayValue != null) {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "RealParseString has display value of {0}", displayValue.Value);

                if (args.DisplayAs.GetFunctionValue(displayValue.Value, args.DisplayUnits, out double travelCount)) {
                    if (travelCount < args.TravelMin)
                        travelCount = args.TravelMin;
                    else if (travelCount > args.TravelMax)
                        travelCount = args.TravelMax;
                    else
                        inRange = true;

                    result = new RealValueEventArgs(travelCount);
                }
            }

            return inRange;
        }

        private static double? MatchInfinity(double infinity, string text) {
            string infinityText = infinity.ToString(CultureInfo.CurrentCulture);
            if (text.StartsWith(infinityText, StringComparison.InvariantCultureIgnoreCase)) {
                return infinity;
            }
            return null;
        }

        private static bool ParsePercent(string text, double valueAtFull, double valueAtZero, out double? value) {
            value = null;
            int slashIndex = text.IndexOf('/');
            string digits = System.Text.RegularExpressions.Regex.Replace(slashIndex == -1 ? text : text.Substring(0, slashIndex), @"[^.0-9]", "");

            try {
                double percent = double.Parse(digits, System.Globalization.CultureInfo.CurrentCulture);
                value = valueAtZero + (valueAtFull - valueAtZero) * (percent / 100.0);
            } catch (FormatException) {
                return false;
            }

            return true;
        }

        private static bool ParseRatio(string text, out double? value) {
            value = default;
            int colonIndex = text.IndexOf(':');
            if (colonIndex == -1) return true;

            string leftText = text.Substring(0, colonIndex);
            string rightText = text.Remove(0, colonIndex + 1);

            try {
                double left = double.Parse(leftText, System.Globalization.CultureInfo.CurrentCulture);
                double right = double.Parse(rightText, System.Globalization.CultureInfo.CurrentCulture);
                value = 100.0 * right / (left + right);
            } catch (FormatException) {
                return false;
            }

            return true;
        }

        private static bool ParseFrequency(string text, RealPrepareEventArgs args,
                                  out double? value, ref double multiplier) {
            if (string.Equals(text, "Off", StringComparison.OrdinalIgnoreCase)) {
                if (args.TravelMin < args.ScaledMin)
                    value = args.TravelMin;
                else if (args.TravelMax > args.ScaledMax)
                    value = args.TravelMax;
                else {
                    value = null;
                    return false;
                }
            } else {
                if (text.ToLower(CultureInfo.CurrentCulture).Contains("k")) {
                    multiplier = 1000.0;
                }
                value = null;
            }
            return true;
        }

        #endregion
    } //class RealValueEventArgsParseHelper

    #endregion
} //namespace DisplayUtils
