/*
 * Maps an input value onto an output range along a curve of up to three joined pieces: an optional
 * quadratic low region over the first quarter of the input range, a linear middle region, and an
 * optional quadratic high region over the last quarter. The constructor builds the pieces in input
 * order into a list. GetOutputValue evaluates the first piece whose input span holds the value,
 * and GetInputValue inverts the same pieces by their output span. Both snap results that overshoot
 * the range by less than 0.0001 back onto it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
    /// <summary>
    /// Accelerate input value according to line defined by two points
    /// </summary>
    internal class LinearAccelerator
    {
        /// <summary>
        /// One piece of the curve: the input and output spans it covers and the coefficients of y =
        /// A2*x^2 + A1*x + A0 over that input span.
        /// </summary>
        private class MappingRegion
        {
            public double MinOutput { get; set; }
            public double MaxOutput { get; set; }
            public double MinInput { get; set; }
            public double MaxInput { get; set; }
            public double A0 { get; set; }
            public double A1 { get; set; }
            public double A2 { get; set; }
        }

        private const double RegionWidth = 0.25; // The width of each mapping region as a percentage of yMax - yMin

        private double minInput;

        public double MinInput { get => minInput; private set => minInput = value; }
        private double maxInput;

        public double MaxInput { get => maxInput; private set => maxInput = value; }
        private double minOutput;

        public double MinOutput { get => minOutput; private set => minOutput = value; }
        private double maxOutput;

        public double MaxOutput { get => maxOutput; private set => maxOutput = value; }
        private readonly List<MappingRegion> regions;

        /// <summary>
        /// lowOutput and highOutput default to NaN, which leaves out the matching quadratic region
        /// so the line runs straight to that end of the range.
        /// </summary>
        public LinearAccelerator(double minInput, double maxInput, double minOutput, double maxOutput, double lowOutput = double.NaN, double highOutput = double.NaN)
        {
            MinInput = minInput;
            MaxInput = maxInput;
            MinOutput = minOutput;
            MaxOutput = maxOutput;

            double inputRange = MaxInput - MinInput; // Range of the input accel value
            bool hasLowRegion = !double.IsNaN(lowOutput);
            bool hasHighRegion = !double.IsNaN(highOutput);

            // Get normalized mapping region values
            double linearMinInput;
            double linearMinOutput;
            // With a low region the line starts a quarter of the way in at lowOutput; for example
            // inputs 0..100, outputs 0..100, lowOutput 20 and highOutput 80 give a line from (25,
            // 20) to (75, 80).
            if (hasLowRegion)
            {
                linearMinInput = MinInput + (inputRange * LinearAccelerator.RegionWidth);
                linearMinOutput = lowOutput;
            }
            else
            {
                linearMinInput = MinInput;
                linearMinOutput = MinOutput;
            }

            double linearMaxInput;
            double linearMaxOutput;
            if (hasHighRegion)
            {
                linearMaxInput = MaxInput - (inputRange * LinearAccelerator.RegionWidth);
                linearMaxOutput = highOutput;
            }
            else
            {
                linearMaxInput = MaxInput;
                linearMaxOutput = MaxOutput;
            }

            // The slope of the linear region mapping area
            double slope = (linearMaxOutput - linearMinOutput) / (linearMaxInput - linearMinInput);

            // Regions are added lowest input first, which the lookups rely on; in the example the
            // slope is 60 / 50 = 1.2 and the middle A0 is 20 - 1.2 * 25 = -10, so x = 75 gives 90
            // - 10 = 80.
            this.regions = new List<MappingRegion>();


            // Low section
            if (hasLowRegion)
            {
                this.regions.Add(CreateLowRegion(MinInput, (MinInput + (inputRange * LinearAccelerator.RegionWidth)), MinOutput, lowOutput, slope));
            }


            // Middle Section: Linear section
            // Calculate the Y-int
            // Du = Dml(Ecl - Sl) + Ul
            this.regions.Add(new MappingRegion
            {
                MinInput = linearMinInput,
                MaxInput = linearMaxInput,
                MinOutput = linearMinOutput,
                MaxOutput = linearMaxOutput,
                A0 = linearMinOutput - (slope * linearMinInput),
                A1 = slope,
                A2 = 0
            });

            // High section
            if (hasHighRegion)
            {
                this.regions.Add(CreateHighRegion((MaxInput - (inputRange * LinearAccelerator.RegionWidth)), MaxInput, highOutput, MaxOutput, slope));
            }
        }

        /// <summary>
        /// Builds a quadratic that starts at (startInput, startOutput) with the linear slope, so it
        /// joins the line smoothly, and ends exactly at (endInput, endOutput). In the example a2 =
        /// (20/25 - 1.2)/25 = -0.016, a1 = 3.6 and a0 = -100, giving 100 at x = 100.
        /// </summary>
        private static MappingRegion CreateHighRegion(double startInput, double endInput, double startOutput,
            double endOutput, double slope)
        {
            double width = endInput - startInput; // alternatively d, the difference between yHigh and the inflection point

            // Algebra... do not touch.
            double a2 = (((endOutput - startOutput) / width) - slope) / width;
            double a1 = slope - (2 * startInput * a2);
            double a0 = startOutput - (startInput * (a1 + (startInput * a2)));

            return new MappingRegion
            {
                MinInput = startInput,
                MaxInput = endInput,
                MinOutput = startOutput,
                MaxOutput = endOutput,
                A0 = a0,
                A1 = a1,
                A2 = a2
            };
        }

        /// <summary>
        /// Builds a quadratic through (startInput, startOutput) and (endInput, endOutput) whose
        /// slope at endInput equals the linear slope; startSlope is its slope at startInput. In the
        /// example startSlope = 2*20/25 - 1.2 = 0.4 and a2 = (1.2 - 0.8)/25 = 0.016, so x = 25
        /// gives 0.016*625 + 0.4*25 = 20.
        /// </summary>
        private static MappingRegion CreateLowRegion(double startInput, double endInput, double startOutput, double endOutput, double slope)
        {
            double width = endInput - startInput; // alternatively d, the difference between yHigh and the inflection point
            
            // Algebra... do not touch.
            double outputRange = endOutput - startOutput;     
            double startSlope = (2 * outputRange / width) - slope;
            double a2 = (slope - (outputRange / width)) / width;
            double a1 = startSlope - (2 * startInput * a2);
            double a0 = startOutput - (startInput * (startSlope - (startInput * a2)));

            return new MappingRegion
            {
                MinInput = startInput,
                MaxInput = endInput,
                MinOutput = startOutput,
                MaxOutput = endOutput,
                A0 = a0,
                A1 = a1,
                A2 = a2
            };
        }

        /// <summary>
        /// Calculate y = f(x)
        /// </summary>
        public double GetOutputValue(double input)
        {
            // Callers must pass an input within [MinInput, MaxInput].
            PriroraAssert.Assert(MinInput <= input);
            PriroraAssert.Assert(input <= MaxInput);
            /**
               |
           MaxOutputV                           _.-'''
               |                              _.-'
               |                          _.-'
               |                      _.-'       
               |                   .-'
               |               .-'
               |           .-'
               |       .-'        
            MinOutputV-------------- ... ----
               |   |  |  |
               0  MinInputV  MaxInputV
            */

            MappingRegion region = regions.FirstOrDefault(r => input >= r.MinInput && input <= r.MaxInput);
            double output;
            // Bounds are inclusive, so a value on a shared boundary picks the lower region, where
            // neighbouring regions give the same value; no match falls back to MinOutput.
            if (region == null)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");

                output = MinOutput;
                return output;
            }

            // y = A2x^2 + A1x + A0
            output = (region.A2 * (input * input)) + (region.A1 * input) + region.A0;

            // Only overshoots smaller than 0.0001 are snapped onto the range; larger ones are
            // returned unchanged.
            if (output > MaxOutput && output - MaxOutput < 0.0001)
            {
                // For some reason, we are getting coordinates outside the range
                output = MaxOutput;
            }
            if (output < MinOutput && MinOutput - output < 0.0001)
            {
                output = MinOutput;
            }

            return output;
        }

        /// <summary>
        /// Calculate x given y = f(x)
        /// </summary>
        public double GetInputValue(double output)
        {
            PriroraAssert.Assert(MinOutput <= output);
            PriroraAssert.Assert(output <= MaxOutput);

            // Regions are matched by output span here; a value on a shared boundary again picks
            // the lower region.
            MappingRegion region = regions.FirstOrDefault(r => output >= r.MinOutput && output <= r.MaxOutput);
            // The linear region has A2 = 0 and is solved directly; curved regions take the +sqrt
            // root, e.g. output 20 in the low region solves 0.016x^2 + 0.4x - 20 = 0 with
            // discriminant 1.44, giving (-0.4 + 1.2)/0.032 = 25.
            double input;
            if (region == null)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");

                input = MinInput;
                return input;
            }

            // y = A2x^2 + A1x + A0
            input = region.A2.Equals(0) ? (output - region.A0) / region.A1 : ((-region.A1) + Math.Sqrt((region.A1 * region.A1) - 4 * region.A2 * (region.A0 - output))) / (2 * region.A2);
            // Same 0.0001 snapping as GetOutputValue, applied to the input range.
            if (input > MaxInput && input - MaxInput < 0.0001)
            {
                // For some reason, we are getting coordinates outside the range
                input = MaxInput;
            }
            if (input < MinInput && MinInput - input < 0.0001)
            {
                input = MinInput;
            }
            return input;
        }
    }
}
