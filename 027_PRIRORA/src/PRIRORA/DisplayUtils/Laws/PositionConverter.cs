/*
 * Converts a control position to a function value and back, scaling linearly or logarithmically
 * between ScaledMin and ScaledMax from the prepare arguments. Where the scaled range lies inside
 * the travel range, a thin end zone at that end of the control snaps to TravelMin or TravelMax.
 * Inverted travel mirrors the position before the forward mapping and after the reverse one.
 * Linear ranges with acceleration limits delegate both directions to a ConfigOptions instance.
 */
using System;
using System.Diagnostics;
using DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DisplayUtils.Laws
{
    public class PositionConverter : ILaw
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("PositionConverter");

        /// <summary>
        /// Set only for a linear scale with at least one acceleration limit; otherwise it stays
        /// null and the plain linear law applies.
        /// </summary>
        private readonly ConfigOptions accelController;

        private readonly double travelMin;
        private readonly double travelMax;
        private readonly double scaledMin;
        private readonly double scaledMax;

        private readonly ScaleType mappingScale;
        private readonly bool travelInverted;

        private readonly double minControl;
        private readonly double maxControl;

        /// <summary>
        /// Control span that maps onto the scaled range; positions outside it snap to the travel
        /// ends.
        /// </summary>
        private readonly double lowerActiveControl;
        private readonly double upperActiveControl;

        public PositionConverter(RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition = 0, double controlEndZonePercentage = 0.25)
        {
            travelMin = prepareEventArgs.TravelMin;
            travelMax = prepareEventArgs.TravelMax;
            scaledMin = prepareEventArgs.ScaledMin;
            scaledMax = prepareEventArgs.ScaledMax;
            mappingScale = prepareEventArgs.MappingScale;
            travelInverted = prepareEventArgs.TravelInverted;

            minControl = minControlPosition;
            maxControl = maxControlPosition;

            // The percentage is out of 100: the default 0.25 over a 0..1000 control range gives an
            // end zone of 2.5.
            double controlEndZoneTravel = (controlEndZonePercentage * (maxControlPosition - minControlPosition)) / 100;
            // A zone is reserved only on a side where the travel reaches past the scaled range;
            // for example, scaledMin -60 with travelMin -80 gives lowerActiveControl 2.5 on
            // 0..1000.
            if (scaledMin > travelMin)
                lowerActiveControl = minControl + controlEndZoneTravel;
            else
                lowerActiveControl = minControl;

            if (scaledMax < travelMax)
                upperActiveControl = maxControl - controlEndZoneTravel;
            else
                upperActiveControl = maxControl;

            // NaN means no limit. Either limit turns acceleration on, but a non-linear scale only
            // logs an error and continues without it.
            if (!double.IsNaN(prepareEventArgs.AccelerateBelow) || !double.IsNaN(prepareEventArgs.AccelerateAbove))
            {
                if (mappingScale == ScaleType.Linear)
                    accelController = new ConfigOptions(minControl, maxControl, scaledMin, scaledMax, prepareEventArgs.AccelerateBelow, prepareEventArgs.AccelerateAbove);
                else
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Scale type {0} does not currently support acceleration", mappingScale);
            }

            // LogLaw divides by scaledMin and raises scaledMax/scaledMin to a power, so a range
            // touching or spanning zero is rejected by throwing.
            if (mappingScale == ScaleType.Logarithmic && scaledMin <= 0 && scaledMax >= 0)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                                            "Logarithmic scaling cannot be used with value range which includes 0.0");
                traceSource.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException("prepareEventArgs", prepareEventArgs, "Scaled Range for logarithmic function mustn't include 0.0");
            }
        }

        /// <summary>
        /// Linear Position Conversion Law
        /// </summary>
        private static double LinearLaw(double x, double min, double max, double fMin, double fMax) // x, min, max, f(min), f(max)
        {
            // Example: x 500 on 0..1000 mapped to -60..0 gives corrected 0.5 and a result of -30.
            var corrected = (x - min) / (max - min);
            return fMin + corrected * (fMax - fMin);
        }

        /// <summary>
        /// Logarithmic Position Conversion Law
        /// </summary>
        private static double LogLaw(double x, double min, double max, double fMin, double fMax) // x, min, max, f(min), f(max)
        {
            var corrected = (x - min) / (max - min);
            // Example: corrected 0.5 with fMin 20 and fMax 20000 gives 20 times the square root of
            // 1000, about 632, the geometric midpoint.
            return fMin * Math.Pow(fMax / fMin, corrected);
        }

        /// <summary>
        /// Reverse / Inverse Logarithmic Position Conversion Law
        /// </summary>
        private static double InverseLogLaw(double x, double min, double max, double fMin, double fMax) // x, min, max, f(min), f(max)
        {
            // Undoes LogLaw: the log of x/min in base max/min recovers the 0..1 fraction, so 632
            // on 20..20000 gives about 0.5.
            var corrected = Math.Log(x / min, max / min);
            return fMin + corrected * (fMax - fMin);
        }

        /// <summary>
        /// Small helper function to reverse the coordinate system,
        /// i.e. mirror the control position within the control range when the travel has been inverted
        /// </summary>
        private double ReverseIfInverted(double x)
        {
            // Example: on 0..1000, position 200 becomes 800, and mirroring again returns 200.
            return travelInverted ? (minControl + (maxControl - x)) : x;
        }

        public double ControlToFunction(double controlPosition)
        {
            var virtualControlPosition = ReverseIfInverted(controlPosition);

            double result;
            // The exact-end test also snaps when there is no end zone and lowerActiveControl
            // equals minControl.
            if (virtualControlPosition < lowerActiveControl || virtualControlPosition == minControl)
            {
                result = travelMin;
            }
            else if (virtualControlPosition > upperActiveControl || virtualControlPosition == maxControl)
            {
                result = travelMax;
            }
            else if (mappingScale == ScaleType.Logarithmic)
            {
                result = LogLaw(virtualControlPosition, lowerActiveControl, upperActiveControl, scaledMin, scaledMax);
            }
            else if (accelController != null)
            {
                result = accelController.AllocateDevice(virtualControlPosition);
            }
            else
            {
                result = LinearLaw(virtualControlPosition, lowerActiveControl, upperActiveControl, scaledMin, scaledMax);
            }
            return result;
        }

        public double FunctionToControl(double functionValue)
        {
            double controlValue;

            // Values outside the scaled range clamp to the control ends, and inversion is applied
            // after the clamp.
            if (functionValue < scaledMin)
                controlValue = minControl;
            else if (functionValue > scaledMax)
                controlValue = maxControl;
            else if (scaledMin == scaledMax)
                controlValue = minControl;
            else if (mappingScale == ScaleType.Logarithmic)
                controlValue = InverseLogLaw(functionValue, scaledMin, scaledMax, lowerActiveControl, upperActiveControl);
            else if (accelController != null)
                controlValue = accelController.OpenWindow(functionValue);
            else
                controlValue = LinearLaw(functionValue, scaledMin, scaledMax, lowerActiveControl, upperActiveControl);

            // Mirroring comes last here, the reverse of the order in ControlToFunction, so both
            // methods work in the same physical frame.
            return ReverseIfInverted(controlValue);
        }

        public bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            // Accepts any prepare arguments without inspecting them.
            return true;
        }
    }
}
