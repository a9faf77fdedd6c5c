/*
 * Turns a real-valued event into a ValueDisplayText, the number string plus its unit text,
 * according to the DisplayAs and DisplayUnits in a RealPrepareEventArgs. GetRealValueDisplayText
 * first picks the value: EffectiveValue for DisplayRealValueEventArgs, RealValue otherwise. It
 * then asks DisplayAs to convert that value into the display units. If the conversion fails it
 * returns the "????" placeholder and logs an error. Otherwise a switch on DisplayAs hands either
 * the raw value or the converted value to one of the private formatting helpers, most of which
 * build on ShowText.
 */
using System;
using System.Diagnostics;
using System.Text;

using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.Severity;

namespace DisplayUtils
{
    internal static class RealValueEventArgsDisplayHelper
    {
        /// <summary>
        /// Shared by the whole class to log, at Error severity, failed unit conversions and display
        /// units that the time and delay formatters do not handle.
        /// </summary>
        private static readonly SeverityTraceSource RealSourceDisplayLog = new SeverityTraceSource("RealValueEventArgsDisplayHelper");
        public const string FailValueString = "????";
        /// <summary>
        /// Keeps no state of its own and only forwards the callback to
        /// DisplayAsUnitsConverterExtensions.
        /// </summary>
        public static void RegisterConversionChangedCallback(EventHandler callback)
        {
            PRIRORA.DisplayUtils.DisplayAsUnitsConverterExtensions.RegisterConversionChangedCallback(callback);
        }

        /// <summary>
        /// Extension method on RealValueEventArgs. encoderTicksHint is used only by the left/right
        /// balance cases, where a value below 7 selects the compact form.
        /// </summary>
        internal static ValueDisplayText GetRealValueDisplayText(this RealValueEventArgs e,
                                           RealPrepareEventArgs prepareEvent, int? encoderTicksHint = null)
        {
            ValueDisplayText displayText;
            DisplayAs displayAs = prepareEvent.DisplayAs;
            DisplayUnits displayUnits = prepareEvent.DisplayUnits;
            double realValue;
            // EffectiveValue takes the place of RealValue for this subclass, so the value shown
            // can differ from the raw event value.
            if (e is DisplayRealValueEventArgs)
                realValue =
                    ((DisplayRealValueEventArgs)e).EffectiveValue;
            else realValue = e.RealValue;
            double displayValue;
            // GetDisplayValue both checks that displayAs can be shown in displayUnits and produces
            // displayValue. Many cases below format realValue and ignore displayValue, so for them
            // this call only decides between the placeholder and a real number.
            if (!displayAs.GetDisplayValue(realValue, displayUnits, out displayValue))
            {
                displayText = new ValueDisplayText(FailValueString);
                RealSourceDisplayLog.TraceEvent(TraceEventType.Error, 0,
                                  "RealDisplayString() failed to convert {0} into {1}", displayAs, displayUnits);
            }
            else
            {
                // Found a convertible DisplayUnit
                switch (displayAs)
                {
                    // Any value below -85.0 shows "Off". For example -90 gives "Off", while -85.0
                    // itself is not below the limit and gives "-85.00" with the suffix "dB".
                    case DisplayAs.Decibel:
                        displayText =
                            realValue < -85.0 ?
                                new ValueDisplayText("Off")
                                : ShowText(realValue, "dB");
                        break;
                    case DisplayAs.DecibelNotInLogPot:
                        displayText = ShowText(realValue, "dBu");
                        break;
                    case DisplayAs.DecibelRelativeToSpl:
                        // Uses one decimal place rather than ShowText's two, for example 94.26
                        // gives "94.3" with the suffix dBSPL.
                        displayText = new ValueDisplayText(realValue.ToString("F1"))
                        {
                            UnitsSuffix = "dBSPL",
                            Units = "dBSPL"
                        };
                        break;
                    case DisplayAs.DecibelRelativeToFull: // "dBFS"
                        displayText = ShowText(realValue, "dBFS");
                        break;
                    case DisplayAs.Hertz:
                        // A value outside ScaledMin..ScaledMax shows "Off". Inside that range,
                        // TravelMax is passed along so HzKhzShowText can choose how many decimals
                        // to print.
                        displayText = realValue < prepareEvent.ScaledMin || realValue > prepareEvent.ScaledMax ?
                            new ValueDisplayText("Off")
                        : HzKhzShowText(realValue, prepareEvent.TravelMax);
                        break;
                    case DisplayAs.Slope:
                        displayText = PercentShowText(realValue);
                        break;

                    case DisplayAs.JackBlackLedControl:
                        // Maps the range -1..+1 onto a 0..100 split labelled with 'L' and 'R'.
                        displayText = LeftRightShowText(realValue, -1.0, +1.0, 'L', 'R', encoderTicksHint);
                        break;
                    case DisplayAs.EnhanceColor:
                        displayText = LfeShowText(realValue);
                        break;
                    case DisplayAs.CanaryLedNoDim:
                        // Uses the range 0..+1, so the midpoint 0.5 is a 50/50 split.
                        displayText = LeftRightShowText(realValue, 0.0, +1.0, 'F', 'R', encoderTicksHint);
                        break;
                    case DisplayAs.ReloadObject:
                    case DisplayAs.Bi100:
                    case DisplayAs.Cp100:
                        displayText = PercentShowText(realValue);
                        break;
                    case DisplayAs.SlopeInDb:
                        displayText = PercentShowText(realValue);
                        break;
                    case DisplayAs.PatentLedControl:
                        // Uses the same 0..+1 range as CanaryLedNoDim but with 'B' and 'T' labels.
                        displayText = LeftRightShowText(realValue, 0.0, +1.0, 'B', 'T', encoderTicksHint);
                        break;

                    // SPEED IN AIR
                    case DisplayAs.NoOmIpByte2Raw:
                        displayText = ShowText(realValue, "m/s");
                        break;

                    case DisplayAs.Seconds:
                        // This case and Milliseconds are the cases that pass displayUnits on, so
                        // that the unit-aware formatters can pick a suffix and a precision.
                        displayText = TimeDisplayString(displayValue, displayUnits);
                        break;
                    case DisplayAs.Milliseconds:
                        displayText = DelayDisplayString(displayValue, displayUnits);
                        break;

                    case DisplayAs.Time:
                    case DisplayAs.MidiNote:
                        // Rounds displayValue to a whole number with no units. For example 3.7
                        // gives "4".
                        displayText = IntegerShowText(displayValue);
                        break;

                    case DisplayAs.MillivoltsPerPascal:
                        // The "0.###" format prints up to three decimals and drops trailing zeros,
                        // so 12.5 gives "12.5" and 12.0 gives "12".
                        displayText = new ValueDisplayText(realValue.ToString("0.###"))
                        {
                            UnitsSuffix = "mV/Pa",
                            Units = "mV/Pa"
                        };
                        break;
                    case DisplayAs.FrequencyRelativeToMax:
                        // The converted value goes through
                        // RealValueConstants.MapPseudoInfinityToInfinity before being printed with
                        // two decimals and no units.
                        displayText = ShowText(RealValueConstants.MapPseudoInfinityToInfinity(displayValue));
                        break;
                    case DisplayAs.NoIn:
                        // Produces an entirely blank text, with the value, Units and UnitsSuffix
                        // all set to empty strings.
                        displayText =
                            new ValueDisplayText(String.Empty)
                                {
                                    Units = String.Empty,
                                    UnitsSuffix = String.Empty
                                };
                        break;
                    case DisplayAs.PercentLeft:
                        displayText = ShowText(realValue, "stn");
                        break;
                    case DisplayAs.EmotionMessage:
                        displayText = ShowText(realValue, "BPM");
                        break;

                    case DisplayAs.Sone:
                        // The unit label comes from displayUnits, not from displayAs; see
                        // LoudnessDisplayString.
                        displayText = LoudnessDisplayString(realValue, displayUnits);
                        break;
                    case DisplayAs.MillisecondsPer20Db: // "ms/20dB"

                        displayText = ShowText(realValue, "ms/20dB");
                        break;
                    case DisplayAs.DecibelTruePeak: // "dBTP"

                        displayText = ShowText(realValue, "dBTP");
                        break;
                    case DisplayAs.Meter: // "m"
                        displayText = ShowText(realValue, "m");
                        break;

                    case DisplayAs.Page:
                        // Page values are shown either as a whole step count or as "Infinity"; see
                        // AutoPanStepsShowText.
                        displayText = AutoPanStepsShowText(realValue);
                        break;

                    case DisplayAs.MultiLayerNoFade: // "None"
                        // Convert.ToInt32 rounds half to even, so 1.4 and 0.5 both give 0 while
                        // 1.5 gives 2. A layer value of 1 shows "None" and any other value shows
                        // its digits. This case returns directly, so no units are set on the
                        // result.
                        int layer = Convert.ToInt32(displayValue);
                        switch (layer)
                        {
                            case 1: return new ValueDisplayText("None");
                            default: return new ValueDisplayText(layer.ToString());
                        }

                    case DisplayAs.DegreesCentigrade:
                        // Both Celsius and plain degrees get the same "°" suffix.
                        displayText = DegreesShowText(realValue);
                        break;                        
                    case DisplayAs.Degrees:
                        displayText = DegreesShowText(realValue);
                        break; 
                    case DisplayAs.RatioNotUsed:
                        displayText = PercentShowText(realValue);
                        break;
                    case DisplayAs.FrequencyPerFrame: // Frequency Per Frame
                        // IntegerShowText adds a leading space to the suffix here, so UnitsSuffix
                        // is " Fr" while Units is "Fr".
                        displayText = IntegerShowText(realValue, "Fr");
                        break;
                    default:
                        // Any DisplayAs not listed falls back to the converted value printed with
                        // two decimals and no units.
                        displayText = ShowText(displayValue);
                        break;
                }
            }
            return displayText;
        }

        /// <summary>
        /// Always prints two decimals in the current culture and sets Units and UnitsSuffix to the
        /// same string. For example 3.14159 with "dB" gives "3.14" and "dB".
        /// </summary>
        internal static ValueDisplayText ShowText(double value, string units = "")
        {
            return new ValueDisplayText(value.ToString("F2")) { UnitsSuffix = units, Units = units };
        }

        internal static ValueDisplayText IntegerShowText(double value, string units = "",
                                                        bool addInitialSpace = true
                                                       )
        {
            // Convert.ToInt32 rounds half to even and throws OverflowException for NaN or for
            // values outside the Int32 range. The space is added only to UnitsSuffix, and only
            // when units is non-empty, so Units never starts with a space. For example 4.6 with
            // "Fr" gives "5", " Fr" and "Fr".
            return new ValueDisplayText(Convert.ToInt32(value).ToString())
                        {UnitsSuffix = units.Length > 0 && addInitialSpace ? (" " + units) : units,
                         Units = units};
        }

        /// <summary>
        /// A number with a percent sign.
        /// </summary>
        internal static ValueDisplayText PercentShowText(double value)
        {
            return ShowText(value, "%");
        }

        internal static ValueDisplayText DegreesShowText(double value)
        {
            return ShowText(value, "°");
        }

        private static ValueDisplayText LfeShowText(double value)
        {
            // Treats the rounded value as the second share of 100 and prints the remainder first.
            // For example 30 gives "70:30". No units are set.
            int dec = Convert.ToInt32(value);
            int inc = 100 - dec;
            return new ValueDisplayText(new StringBuilder().Append(inc).Append(":").Append(dec).ToString());
        }

        private static ValueDisplayText LeftRightShowText(double value, double min, double max,
                                                   char leftChar, char rightChar, int? encoderTicksHint)
        {
            // Scales the value to a 0..100 position between min and max: dec is the right-hand
            // share and inc the left-hand share. For example, with min -1, max +1 and value 0.5,
            // the position is 100 × 1.5 / 2 = 75, so dec is 75 and inc is 25.
            int dec = Convert.ToInt32(100.0 * (value - min) / (max - min));
            int inc = 100 - dec;
            string datString;
            // With a hint below 7, only the larger side is shown: inc 25 and dec 75 give "75R",
            // inc 60 gives "L60", and an exact 50/50 gives "L><R". With no hint, or a hint of 7 or
            // more, both sides are shown, as in "L25/75R".
            if (encoderTicksHint != null && encoderTicksHint.Value < 7)
            {
                if (inc > 50)
                    datString = new StringBuilder().Append(leftChar).Append(inc).ToString();
                else if (inc < 50)
                    datString = new StringBuilder().Append(dec).Append(rightChar).ToString();
                else
                    datString = leftChar + "><" + rightChar;
            }
            else
            {
                datString = new StringBuilder().Append(leftChar)
                                .Append(inc).Append('/').Append(dec).Append(rightChar).ToString();
            }
            return new ValueDisplayText(datString);
        }

        private static ValueDisplayText HzKhzShowText(double value, double travelMax)
        {
            ValueDisplayText valueDisplayText;
            // From 1000 upward the value is shown in kHz with two decimals. For example 2500 gives
            // "2.50" with "kHz".
            if (value >= 1000.0)
                valueDisplayText = new ValueDisplayText((value / 1000.0).ToString("F2"))
                {
                    UnitsSuffix = "kHz"
                };
            else
            {
                // Below 1000 the precision depends on travelMax: up to 10 gives two decimals, up
                // to 100 gives one, and anything larger gives none. For example, with travelMax
                // 20000, 440.4 gives "440".
                string numberFormattingString =
                    travelMax <= 10 ? "F2" : (travelMax <= 100 ? "F1" : "F0");

                valueDisplayText = new ValueDisplayText(value.ToString(numberFormattingString))
                    {
                        UnitsSuffix = "Hz"
                    };
            }
            // Both branches set only UnitsSuffix, so this copy keeps Units matching it.
            valueDisplayText.Units = valueDisplayText.UnitsSuffix;
            return valueDisplayText;
        }

        private static ValueDisplayText DelayDisplayString(double displayValue,
                                                 DisplayUnits displayUnits)
        {
            ValueDisplayText valueDisplayText;
            switch (displayUnits)
            {
                case DisplayUnits.Samples:
                    // Samples are rounded to an integer. No suffix is assigned, so the Units
                    // copied at the end receive whatever UnitsSuffix holds by default.
                    valueDisplayText = new ValueDisplayText(Convert.ToInt32(displayValue).ToString());
                    break;
                case DisplayUnits.Seconds:
                    // The precision differs by unit: seconds use four decimals (0.0125 gives
                    // "0.0125") and milliseconds use three (12.5 gives "12.500").
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F4"))
                        {
                            UnitsSuffix = "s"
                        };
                    break;
                case DisplayUnits.Milliseconds:
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F3"))
                        {
                            UnitsSuffix = "ms"
                        };
                    break;
                case DisplayUnits.Midi:
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F2"))
                        {
                            UnitsSuffix = "Fr"
                        };
                    break;

                // ---------------------------------------
                // DELAY DISTANCE
                // ---------------------------------------
                case DisplayUnits.Meters:
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F2"))
                        {
                            UnitsSuffix = "m"
                        };
                    break;
                case DisplayUnits.Centimeters:
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F2"))
                        {
                            UnitsSuffix = "cm"
                        };
                    break;
                case DisplayUnits.Feet:
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F2"))
                        {
                            UnitsSuffix = "ft"
                        };
                    break;
                case DisplayUnits.Inches:
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F2"))
                        {
                            UnitsSuffix = "in"
                        };
                    break;
                default:
                    // For an unhandled unit the error is logged and the standard "F" format is
                    // used. That format prints the current culture's default number of decimals,
                    // and no suffix is set.
                    RealSourceDisplayLog.TraceEvent(TraceEventType.Error, 0,
                                "DelayDisplayString(): Don't know how to display as {0}", displayUnits);
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F"));
                    break;
            }
            // UnitsSuffix is copied into Units so the two always agree for every branch above.
            valueDisplayText.Units = valueDisplayText.UnitsSuffix;
            return valueDisplayText;
        }

        private static ValueDisplayText TimeDisplayString(double displayValue,
                                                       DisplayUnits displayUnits)
        {
            ValueDisplayText valueDisplayText;
            switch (displayUnits)
            {
                case DisplayUnits.Samples:
                    // Samples are formatted through ShowText with the "ms" label, so both Units
                    // and UnitsSuffix are set and two decimals are printed.
                    valueDisplayText =
                               ShowText(displayValue, "ms"); 
                    break;

                case DisplayUnits.Hertz:
                    // Prints a whole number with "BPM" and sets SeparateUnitsWithSpace, which the
                    // Minutes case also sets and the other cases do not.
                    valueDisplayText =
                        new ValueDisplayText(displayValue.ToString("F0"))
                            {
                                UnitsSuffix = "BPM",
                                SeparateUnitsWithSpace = true
                            };
                    break;
                case DisplayUnits.HertzMilli:
                    // Prints three decimals with "Hz"; for example 0.25 gives "0.250".
                    valueDisplayText =
                        new ValueDisplayText(displayValue.ToString("F3")) {
                            UnitsSuffix = "Hz",
                        };
                    break;
                case DisplayUnits.Seconds:
                    valueDisplayText =
                        new ValueDisplayText(displayValue.ToString("F0"))
                            {
                                UnitsSuffix = "s"
                            };
                    break;

                // ---------------------------------------
                // MINUTES
                // ---------------------------------------
                case DisplayUnits.Minutes:
                    valueDisplayText =
                        new ValueDisplayText(displayValue.ToString("F0"))
                            {
                                UnitsSuffix = "min",
                                SeparateUnitsWithSpace = true
                            };
                    break;
                default:
                    RealSourceDisplayLog.TraceEvent(TraceEventType.Error, 0,
                                "TimeDisplayString(): Don't know how to display as {0}", displayUnits);
                    // For an unhandled unit the error is logged and the standard "F" format is
                    // used with no suffix, the same fallback as in DelayDisplayString.
                    valueDisplayText = new ValueDisplayText(displayValue.ToString("F"));
                    break;
            }
            valueDisplayText.Units = valueDisplayText.UnitsSuffix;
            return valueDisplayText;
        }

        // ---------------------------------------
        // LOUDNESS: K-WEIGHTED LOUDNESS VALUE
        // ---------------------------------------
        private static ValueDisplayText LoudnessDisplayString(double value, DisplayUnits displayUnits)
        {            
            // Each branch goes through ShowText, so Units always equals the suffix. Unlike the
            // time and delay formatters, an unknown unit is not logged and simply gets an empty
            // label.
            switch (displayUnits)
            {
                case DisplayUnits.LkFsDisplayed:                    
                    return ShowText(value, "LKFS");
                case DisplayUnits.LufsDisplayed:                    
                    return ShowText(value, "LUFS");
                // ---------------------------------------
                // LOUDNESS: K-WEIGHTED PERCENTAGE
                // ---------------------------------------
                case DisplayUnits.PercentLk:                    
                    return ShowText(value, "LK");
                case DisplayUnits.PercentLu:
                    return ShowText(value, "LU");
                default:
                    return ShowText(value, "");
            }
        }

        private static ValueDisplayText AutoPanStepsShowText(double displayValue)
        {
            // The (int) cast truncates toward zero before the infinity test, while the finite
            // branch rounds the unconverted double. For example 7.9 is tested as 7 but printed as
            // "8".
            if (!FXConstants.AutoPanLfoStepsIsConsideredInfinite((int)displayValue))
                return new ValueDisplayText(displayValue.ToString("F0"));
            return new ValueDisplayText("Infinity");
        }
    }
}
