using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;
using System;
using System.Diagnostics;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    /// <summary>
    /// Converts device values to and from display units with shared sample rate, frame rate and
    /// speed of sound settings.
    /// </summary>
    public static class DisplayAsUnitsConverterExtensions
    {
        public delegate void SubscribeToChangesDelegate(EventHandler changesEventHandler);
        public delegate bool DelaySamplesToDisplayFactorCallbackDelegate(DisplayUnits displayUnits, out double conversionFactor);

        /// <summary>
        /// Raised with a null sender after any setting changes, so displayed values can be
        /// recomputed.
        /// </summary>
        public static event EventHandler ConversionChanged;

        // Severity source.
        private static readonly SeverityTraceSource Severity = new SeverityTraceSource("DisplayAsUnitsConverterExtensions");

        // All the default Units constants we need to perform conversions
        private static SampleRate sampleRate = SampleRate.Rate44100;
        /// <summary>
        /// Defaults apply until a setter is called; all setters replace process-wide state without
        /// locking.
        /// </summary>
        private static CFrameRate frameRate = new CFrameRate(eFrameRate.kFrameRate25);
        private static double speedOfSound  = 343.21; //m/s ***NOTE - This value should remain in metric, as metric is used in the conversion, and this value is SI

        public static void SetSampleRate(SampleRate sampleRate)
        {
            DisplayAsUnitsConverterExtensions.sampleRate = sampleRate;
            ConversionChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void SetFrameRate(CFrameRate frameRate)
        {
            DisplayAsUnitsConverterExtensions.frameRate = frameRate;
            ConversionChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void SetSpeedOfSound(double speedOfSound)
        {
            DisplayAsUnitsConverterExtensions.speedOfSound = speedOfSound; //m/s ***NOTE - This value should remain in metric, as metric is used in the conversion, and this value is SI
            ConversionChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Calculates display value based on device value
        /// </summary>
        /// <param name="displayAs">Display Format</param>
        /// <param name="functionValue">value in device format</param>
        /// <param name="displayUnits">Preferred display units</param>
        /// <param name="displayValue">Actual display value with conversion applied</param>
        /// <returns>true on success</returns>
        public static bool GetDisplayValue(this DisplayAs displayAs, double functionValue, DisplayUnits displayUnits, out double displayValue)
        {
            // With Normalised units the value passes through unchanged and the call succeeds.
            bool displayValueCalculated = true;
            displayValue = functionValue;

            //Run conversion math, if specific units are requested
            if (displayUnits != DisplayUnits.Normalised)
            {
                // Special case for times shown as a frequency.
                if (displayAs == DisplayAs.Ms
                    && (displayUnits == DisplayUnits.Hertz || displayUnits == DisplayUnits.Rpm))
                {
                    // Times in ms shown in Hz or RPM are first inverted, then scaled as an
                    // inverse-seconds value.
                    double tempDisplayValue = 1000 / functionValue;
                    // Recursion ends because SecondsInverse never takes this branch.
                    displayValueCalculated = GetDisplayValue(DisplayAs.SecondsInverse, tempDisplayValue, displayUnits, out displayValue);
                }
                else
                {
                    // Regular case: Only the denominator in the function value needs to be scaled.
                    double denominatorScalingValue;
                    // On failure the factor is 1, so the value is still returned unscaled along
                    // with false.
                    displayValueCalculated = displayAs.DisplayAsToDisplayFactor(displayUnits, out denominatorScalingValue);
                    displayValue = functionValue * denominatorScalingValue;
                }
            }

            return displayValueCalculated;
        }

        /// <summary>
        /// Calculates device value from display value
        /// </summary>
        /// <param name="displayAs">Display format</param>
        /// <param name="displayValue">Display Value</param>
        /// <param name="displayUnits">Units of Display Value</param>
        /// <param name="functionValue">normalized displlay value</param>
        /// <returns>true on success</returns>
        public static bool GetFunctionValue(this DisplayAs displayAs, double displayValue, DisplayUnits displayUnits, out double functionValue)
        {
            bool functionValueCalculated = true;
            functionValue = displayValue;

            //Run conversion math, if specific units are requested
            if (displayUnits != DisplayUnits.Normalised)
            {
                // Inverse of the ms-as-frequency path in GetDisplayValue: 240 RPM divides by 60 to
                // 4, and 1000 / 4 gives 250 ms.
                if (displayAs == DisplayAs.Ms 
                    && (displayUnits == DisplayUnits.Hertz || displayUnits == DisplayUnits.Rpm))
                {
                    // This handling is a bit awkward, but we basically have to mirror the algorithm
                    // as seen in GetDisplayValue() for inverse units.
                    double ms;
                    functionValueCalculated = GetFunctionValue(DisplayAs.SecondsInverse, displayValue, displayUnits, out ms);
                    // A zero frequency gives infinity.
                    functionValue = 1000 / ms;
                }
                else
                {
                    double numeratorScalingValue;
                    functionValueCalculated = displayAs.DisplayAsToDisplayFactor(displayUnits, out numeratorScalingValue);
                    // Dividing undoes the multiplication in GetDisplayValue; a zero factor,
                    // possible with a zero speed of sound, gives infinity or NaN.
                    functionValue = displayValue / numeratorScalingValue;
                }
            }
          
            return functionValueCalculated;
        }

        #region private functions

        /// <summary>
        /// Converts DisplayUnit into a multiplier which converts between display and normal
        /// </summary>
        /// <param name="displayAs">Display Format</param>
        /// <param name="displayUnits">The unit preference for display</param>
        /// <param name="conversionFactor">normalised = displaied * factor</param>
        private static bool DisplayAsToDisplayFactor(this DisplayAs displayAs, DisplayUnits displayUnits, out double conversionFactor)
        {
            // Always sets conversionFactor, which is 1 on any failure.
            bool success;
            if (displayUnits == DisplayUnits.Normalised)
            {
                conversionFactor = 1;
                success = true;
            }
            else
            {
                switch (displayAs)
                {
                    case DisplayAs.Samples:
                        success = DelaySamplesToDisplayFactor(displayUnits, out conversionFactor);
                        break;
                    case DisplayAs.SecondsInverse:
                        success = FrequencyToDisplayFactor(displayUnits, out conversionFactor);
                        break;
                    case DisplayAs.Ms:
                        success = TimeMsToDisplayFactor(displayUnits, out conversionFactor);
                        break;
                    // Timecode values are passed through without scaling.
                    case DisplayAs.Timecode:
                        success = true;
                        conversionFactor = 1;
                        break;
                    default:
                        //Not a suported conversion
                        Severity.TraceEvent(TraceEventType.Error, 0, "Don't know how to convert from {0}", displayAs);
                        conversionFactor = 1;
                        success = false;
                        break;
                }
            }
            return success;
        }
               
        /// <summary>
        /// Calculate conversion factor when going from DisplayUnit standard [smaples, metres, feet, etc] to normalised
        /// </summary>
        /// <param name="displayUnits">Unit of preference for display</param>
        /// <param name="conversionFactor">normailsed = samples * factor</param>
        /// <returns>true on success</returns>
        private static bool DelaySamplesToDisplayFactor(DisplayUnits displayUnits, out double conversionFactor)
        {
            bool success = true;
            // At 44100 Hz one sample is about 22.7 microseconds.
            double oneSample = 1.0 / sampleRate.Rate();

            if (displayUnits == DisplayUnits.Seconds)
            {
                conversionFactor = oneSample;
            }
            else if(displayUnits == DisplayUnits.Milliseconds)
            {
                conversionFactor = oneSample * 1000.0;
            }
            else if(displayUnits == DisplayUnits.Timecode)
            {
                //Get the number of frames, from the samples
                double framesPerSecond = frameRate.AsDouble();
                // Yields frames: at 25 fps and 44100 Hz one sample is about 0.000567 frames.
                conversionFactor = oneSample * framesPerSecond;
            }
            else
            {
                //Calculate Distance In Metres. To avoid duplicating code, in each of the displayUnits cases below,
                //simply calculate the distance in one go, working the units our from there.
                double distanceInMetresFromOneSample = oneSample * speedOfSound;

                if (displayUnits == DisplayUnits.Metres)
                {
                    conversionFactor = distanceInMetresFromOneSample;
                }
                else if(displayUnits == DisplayUnits.Centimeters)
                {
                    conversionFactor = distanceInMetresFromOneSample * 100;
                }
                else
                {
                    //Calculate Distance In Feet, which is a conversion from Metres using the multiplyer 3.280839895
                    double distanceInFeetFromOneSample  = distanceInMetresFromOneSample * 3.280839895;

                    if (displayUnits == DisplayUnits.Feet)
                    {
                        conversionFactor = distanceInFeetFromOneSample;
                    }
                    else if (displayUnits == DisplayUnits.Inches)
                    {
                        //For inches we just multiply feet by 12.
                        conversionFactor = distanceInFeetFromOneSample * 12;
                    }
                    else
                    {
                        //Not a suported conversion
                        Severity.TraceEvent(TraceEventType.Error, 0, "DelaySamplesToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                        success = false;
                        conversionFactor = 1;
                    }
                }
                
            }

            return success;
        }

        private static bool TimeMsToDisplayFactor(DisplayUnits displayUnits, out double conversionFactor)
        {
            bool success = true;
            if (displayUnits == DisplayUnits.Seconds)
            {
                //Conversion factor is 1/1000 from Ms to S
                conversionFactor = 0.001;
            }
            else if (displayUnits == DisplayUnits.Minutes)
            {
                //Conversion factor is 1/1000 * 1/60 from Ms to Min
                conversionFactor = 0.0000166666666666667;
            }
            else
            {
                //Not a suported conversion
                Severity.TraceEvent(TraceEventType.Error, 0, "TimeMsToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                success = false;
                conversionFactor = 1;
            }

            return success;
        }

        private static bool FrequencyToDisplayFactor(DisplayUnits displayUnits, out double conversionFactor)
        {
            bool success = true;
            if (displayUnits == DisplayUnits.Hertz)
            {
                //Conversion factor is 1, no change needed, function is already in Hz
                conversionFactor = 1;
            }
            else if (displayUnits == DisplayUnits.Rpm)
            {
                //Conversion factor is 60, from hz to RPM
                conversionFactor = 60;
            }
            else
            {
                //Not a suported conversion
                Severity.TraceEvent(TraceEventType.Error, 0, "FrequencyToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                success = false;
                conversionFactor = 1;
            }

            return success;
        }
        #endregion
    }
}
