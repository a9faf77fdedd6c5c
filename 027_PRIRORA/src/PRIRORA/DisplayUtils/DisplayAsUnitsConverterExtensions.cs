/*
 * Converts values between a control's function units and the DisplayUnits chosen for display.
 * GetDisplayValue multiplies by a factor that GetDisplayFactor picks from the DisplayAs kind and
 * the units, and GetFunctionValue divides by the same factor, so each undoes the other. A Delay
 * shown as Rpms or UsPerRotation is first turned into a frequency by dividing 1000 by the value.
 * NominalUnits skip conversion, and a false result means no factor was known, in which case 1.0 is
 * used.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public static class DisplayAsUnitsConverterExtensions
    {
        #region Private Static Fields

        private static SeverityTraceSource trace = new SeverityTraceSource("DisplayAsUnitsConverterExtensions");

        #endregion

        #region Public Static Methods

        public static void RegisterConversionChangedCallback(EventHandler OnConversionChanged)
        { }

        /// <summary>
        /// Example: a Delay of 10 in Rpms becomes 1000 / 10 = 100, and the frequency factor 1.0
        /// keeps it at 100. In UsPerRotation it becomes 100 × 60 = 6000.
        /// </summary>
        public static bool GetDisplayValue(
            this DisplayAs displayAs, double functionValue, DisplayUnits displayUnits, out double displayValue)
        {
            bool rv = true;

            displayValue = functionValue;

            if (displayUnits != DisplayUnits.NominalUnits)
            {
                if ((displayAs == DisplayAs.Delay) &&
                    ((displayUnits == DisplayUnits.Rpms) || (displayUnits == DisplayUnits.UsPerRotation)))
                {
                    double val = 1000.0 / functionValue;
                    rv = GetDisplayValue(DisplayAs.FrequencyFreefieldMeters, val, displayUnits, out displayValue);
                }
                else
                {
                    double num;
                    // For an unknown conversion num is 1.0, so the value passes through unchanged
                    // while false is returned.
                    rv = displayAs.GetDisplayFactor(displayUnits, out num);
                    displayValue = functionValue*num;
                }
            }

            return rv;
        }

        /// <summary>
        /// Reverses GetDisplayValue in the opposite order, dividing by the frequency factor first
        /// and then taking the reciprocal. For example, 6000 UsPerRotation gives 6000 / 60 = 100,
        /// then 1000 / 100 = 10.
        /// </summary>
        public static bool GetFunctionValue(
            this DisplayAs displayAs, double displayValue, DisplayUnits displayUnits, out double functionValue)
        {
            bool rv = true;
            functionValue = displayValue;
            if (displayUnits != DisplayUnits.NominalUnits)
            {
                if ((displayAs == DisplayAs.Delay) &&
                    ((displayUnits == DisplayUnits.Rpms) || (displayUnits == DisplayUnits.UsPerRotation)))
                {
                    rv = GetFunctionValue(DisplayAs.FrequencyFreefieldMeters, displayValue, displayUnits, out double val);
                    functionValue = 1000.0/val;
                }
                else
                {
                    double num;
                    rv = displayAs.GetDisplayFactor(displayUnits, out num);
                    functionValue = displayValue/num;
                }
            }
            return rv;
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// ActiveLinear uses 1.0 for every unit. An unhandled DisplayAs is traced as an error and
        /// reported as false with factor 1.0.
        /// </summary>
        private static bool GetDisplayFactor(this DisplayAs displayAs, DisplayUnits displayUnits, out double factor)
        {
            bool rv;
            if (displayUnits == DisplayUnits.NominalUnits)
            {
                factor = 1.0;
                rv = true;
            }
            else
            {
                switch (displayAs)
                {
                    // This path asserts and throws NotSupportedException instead of returning
                    // false, so callers see an exception.
                    case DisplayAs.DelaySamples:
                        rv = DelaySamplesToDisplayFactor(displayUnits, out factor);
                        break;

                    case DisplayAs.Delay:
                        rv = TimeMsToDisplayFactor(displayUnits, out factor);
                        break;

                    case DisplayAs.FrequencyFreefieldMeters:
                        rv = FrequencyToDisplayFactor(displayUnits, out factor);
                        break;

                    case DisplayAs.ActiveLinear:
                        rv = true;
                        factor = 1.0;
                        break;

                    default:
                        DisplayAsUnitsConverterExtensions.trace.TraceEvent(
                            TraceEventType.Error, 0, 
                            "Don't know how to convert from {0}", displayAs);

                        factor = 1.0;
                        rv = false;
                        break;
                }
            }
            return rv;
        }

        private static bool DelaySamplesToDisplayFactor(DisplayUnits displayUnits, out double factor)
        {
            PriroraAssert.Assert(false, "Conversion of delay samples to display factor is not supported");
            throw new NotSupportedException("Conversion of delay samples to display factor is not supported");
        }

        /// <summary>
        /// MilliSeconds and Microseconds each have a fixed factor, so with MilliSeconds a function
        /// value of 250 displays as 0.25. Any other unit is traced as an error and yields false
        /// with factor 1.0.
        /// </summary>
        private static bool TimeMsToDisplayFactor(DisplayUnits displayUnits, out double factor)
        {
            bool rv = true;
            if (displayUnits == DisplayUnits.MilliSeconds)
            {
                factor = 0.001;
            }
            else if (displayUnits == DisplayUnits.Microseconds)
            {
                factor = (1.0/60.0)/1000.0;
            }
            else
            {
                DisplayAsUnitsConverterExtensions.trace.TraceEvent(
                    TraceEventType.Error, 0, 
                    "TimeMsToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                rv = false;
                factor = 1.0;
            }
            return rv;
        }

        /// <summary>
        /// Rpms keeps the frequency as it is, and UsPerRotation multiplies it by 60. Other units
        /// are traced as an error and return false with factor 1.0.
        /// </summary>
        private static bool FrequencyToDisplayFactor(DisplayUnits displayUnits, out double factor)
        {
            bool rv = true;
            if (displayUnits == DisplayUnits.Rpms)
            {
                factor = 1.0;
            }
            else if (displayUnits == DisplayUnits.UsPerRotation)
            {
                factor = 60.0;
            }
            else
            {
                DisplayAsUnitsConverterExtensions.trace.TraceEvent(
                    TraceEventType.Error, 0, 
                    "FrequencyToDisplayFactor() doesn't know how to convert to units {0}", 
                    displayUnits);
                rv = false;
                factor = 1.0;
            }
            return rv;
        }

        #endregion
    }
}
