/*
 * Maps values between an input range and an output range through an ordered list of segments, each
 * holding quadratic coefficients. The constructor always builds a straight middle segment. It adds
 * a curved end segment at the low end when minLineOutput is given and at the high end when
 * maxLineOutput is given, each covering a quarter of the input range. ConvertToOutput evaluates
 * the first segment whose input span contains the value, and ConvertToInput solves the first
 * segment whose output span contains the value. Both then snap results lying within 0.0001 outside
 * the range back onto its bounds. The segment list is filled only in the constructor and is only
 * read afterwards.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace DisplayUtils
{
	/// <summary>
	/// Converts between an input range and an output range using line segments.
	///
	/// Optionally, the outer quarter of the input range at either end is mapped by a curved segment
	/// onto the given correlated output value, and the straight middle segment covers the rest.
	///
	/// If asked to convert a value that is not within any segment, it returns the range minimum.
	/// </summary>
	internal class SegmentedRangeConverter
	{
		/// <summary>
		/// The share of the input range given to each curved end segment. With an input range of
		/// 0..100, each curved segment covers 25 units.
		/// </summary>
		private const double twicePercentage = 0.25;
		private double minInputValue;
		private double maxInputValue;
		private double minOutputValue;
		private double maxOutputValue;
		private readonly List<Segment> segments;
		/// <summary>
		/// A NaN for minLineOutput or maxLineOutput, which is the default, means that end has no
		/// curved segment. The line then runs all the way to the corresponding input and output
		/// bound.
		/// </summary>
		public SegmentedRangeConverter(double minInput, double maxInput, double minOutput, double maxOutput, double minLineOutput = double.NaN, double maxLineOutput = double.NaN)
		{
			MinInput = minInput;
			MaxInput = maxInput;
			MinOutput = minOutput;
			MaxOutput = maxOutput;

            double inputRange = MaxInput - MinInput;

			bool inputIsMinCorrelated = !double.IsNaN(minLineOutput);
			bool inputIsMaxCorrelated = !double.IsNaN(maxLineOutput);

			double buttonActivationThreshold;
			double lineActivationThreshold;
			double correlatedLineMin;
			if (inputIsMinCorrelated)
			{
				// With input 0..100 and minLineOutput 2, the line starts at input 25 with output
				// 2. Input 0..25 is left to the curve rising from MinOutput.
				buttonActivationThreshold = MinInput + inputRange * twicePercentage;
				correlatedLineMin = minLineOutput;
			}
			else
			{
				buttonActivationThreshold = MinInput;
				correlatedLineMin = MinOutput;
			}

			double correlatedLineMax;
			if (inputIsMaxCorrelated)
			{
				lineActivationThreshold = MaxInput - inputRange * twicePercentage;
				correlatedLineMax = maxLineOutput;
			}
			else
			{
				lineActivationThreshold = MaxInput;
				correlatedLineMax = MaxOutput;
			}

			// Both thresholds must differ, or the division is by zero. Example: input 0..100,
			// output 0..10, minLineOutput 2 and maxLineOutput 8 give a line from (25, 2) to (75,
			// 8), so the slope is 6 / 50 = 0.12.
			double slope = (correlatedLineMax - correlatedLineMin) / (lineActivationThreshold - buttonActivationThreshold);

			segments = new List<Segment>();

			// Segments are stored in ascending input order. Neighbouring segments share their
			// boundary values, and FirstOrDefault picks the earlier segment there. The two
			// segments agree at that point, so the result is the same.
			if (inputIsMinCorrelated)
			{
				segments.Add(
                    MakeMinCorrelatedSegment(
                           MinInput, 
                           MinInput + inputRange * twicePercentage,
                           MinOutput,
                           minLineOutput,
                           slope));
			}

			// The line is stored as A0 + A1·x with A2 = 0. In the example, A0 = 2 − 0.12 × 25 =
			// −1, so x = 75 gives 8.
			segments.Add(new Segment
			{	
                MinInput = buttonActivationThreshold,
                MaxInput = lineActivationThreshold,
                MinOutput = correlatedLineMin,
                MaxOutput = correlatedLineMax,
			    A0 = correlatedLineMin - slope*buttonActivationThreshold, 
				A1 = slope, 
				A2 = 0.0
			});

			if (inputIsMaxCorrelated)
			{
				segments.Add(
                    MakeMaxCorrelatedSegment(
                           MaxInput - inputRange * twicePercentage, 
                           MaxInput, 
                           maxLineOutput, 
                           MaxOutput, 
                           slope));
			}
		}

	    private class Segment
		{
			private double minOutput;
			private double maxOutput;
			private double minInput;
			private double maxInput;
			private double a0;
			private double a1;
			private double a2;

			public double MinOutput
            {
				get { return minOutput; }
				set { minOutput = value; }
			}

			public double MaxOutput
            {
				get { return maxOutput; }
				set { maxOutput = value; }
			}

			public double MinInput
            {
				get { return minInput; }
				set { minInput = value; }
			}

			public double MaxInput
            {
				get { return maxInput; }
				set { maxInput = value; }
			}

			public double A0
            {
				get { return a0; }
				set { a0 = value; }
			}
			
			public double A1
            {
				get { return a1; }
				set { a1 = value; }
			}
			
			public double A2
            {
				get { return a2; }
				set { a2 = value; }
			}
		}

		public double MinInput
        { 
			get { return minInputValue; }
			private set { minInputValue = value; }
		} 

		public double MaxInput
        { 
			get { return maxInputValue; }
			private set { maxInputValue = value; }
		}

		public double MinOutput
        { 
			get { return minOutputValue; }
			private set { minOutputValue = value; }
		}

		public double MaxOutput
        { 
			get { return maxOutputValue; }
			private set { maxOutputValue = value; }
		}

        private static Segment MakeMaxCorrelatedSegment(double minInput, double maxInput, double minOutput, double maxOutput, double slope)
        {            
            double inputRange = maxInput - minInput;
            
            // The coefficients make the curve start at (minInput, minOutput) with the line's slope
            // and end exactly at (maxInput, maxOutput). In the example, input 75..100 and output
            // 8..10 give a2 = (2/25 − 0.12)/25 = −0.0016, a1 = 0.36 and a0 = −10. Then x = 75
            // gives 8 with slope 0.12, and x = 100 gives 10.
            double a2 = ((maxOutput - minOutput)/inputRange - slope)/inputRange;
            
            double a1 = slope - 2.0*minInput*a2;

            double a0 = minOutput - minInput*(a1 + minInput*a2);

            return new Segment
            {
                MinInput = minInput, 
                MaxInput = maxInput, 
                MinOutput = minOutput, 
                MaxOutput = maxOutput, 
                A0 = a0, 
                A1 = a1, 
                A2 = a2
            };
        }

        private static Segment MakeMinCorrelatedSegment(double minInput, double maxInput, double minOutput, double maxOutput, double slope)
        {
            double inputRange = maxInput - minInput;            
            double outputRange = maxOutput - minOutput;            
            // The curve runs from (minInput, minOutput) to (maxInput, maxOutput) and arrives at
            // maxInput with the line's slope. In the example, input 0..25 and output 0..2 give a
            // start slope of 0.04, a2 = 0.0016, a1 = 0.04 and a0 = 0. Then x = 25 gives 2 with
            // slope 0.12.
            double startSlope = 2.0*outputRange/inputRange - slope;
            
            double a2 = (slope - outputRange/inputRange)/inputRange;
            
            double a1 = startSlope - 2.0*minInput*a2;

            double a0 = minOutput - minInput*(startSlope - minInput*a2);

            return new Segment
            {
                MinInput = minInput, 
                MaxInput = maxInput, 
                MinOutput = minOutput, 
                MaxOutput = maxOutput, 
                A0 = a0, 
                A1 = a1, 
                A2 = a2
            };
        }

		/// <summary>
		/// Converts from the input region to the output region.
		/// </summary>
		/// <param name="x">Value to convert</param>
		/// <returns>x converted to a value within the output region</returns>
		public double ConvertToOutput(double x)
		{
			// The matcher holds x so that its Contains method can serve as the FirstOrDefault
			// predicate.
			InputRangeMatcher inputMatcher = new InputRangeMatcher();
			inputMatcher.value = x;

			// Check that the value passed is valid
			PriroraAssert.Assert(MinInput <= inputMatcher.value);
			PriroraAssert.Assert(inputMatcher.value <= MaxInput);

			// Find the first segment for which this value falls within the input min and input max
			var parent = segments.FirstOrDefault(inputMatcher.Contains);

			double output;
			if (parent == null)
			{
				PriroraAssert.Assert(false, "Error setting up mapping regions");
				output = MinOutput;
			}
			else
			{
				// Evaluates A2·x² + A1·x + A0 for the matching segment. In the example, x = 10
				// lands in the curved low segment: 0.0016 × 100 + 0.04 × 10 = 0.56.
				output = parent.A2 * inputMatcher.value * inputMatcher.value + parent.A1 * inputMatcher.value + parent.A0;
			}

			// Rounding in the quadratic can overshoot the bounds slightly. Only misses of less
			// than 0.0001 are snapped back, so larger misses pass through unchanged.
			if (output > MaxOutput && output - MaxOutput < 0.0001)
				output = MaxOutput;
			if (output < MinOutput && MinOutput - output < 0.0001)
				output = MinOutput;

			return output;
		}

        public double ConvertToInput(double y)
        {
            OutputRangeMatcher outputMatcher = new OutputRangeMatcher();
            outputMatcher.value = y;

			// Check that the value passed is valid
			PriroraAssert.Assert(MinOutput <= outputMatcher.value);
			PriroraAssert.Assert(outputMatcher.value <= MaxOutput);

			// Find the first segment for which this value falls within the output min and output max
			var parent = segments.FirstOrDefault(outputMatcher.Contains);

            double input;
            if (parent == null)
            {
                PriroraAssert.Assert(false, "Error setting up mapping regions");
                input = MinInput;
            }
            else
            {
                // A straight segment is inverted directly. A curved segment takes the quadratic
                // root with +√. For example, y = 1 in the low curve gives (−0.04 + √0.008) /
                // 0.0032 ≈ 15.45, and y = 9 in the high curve gives (−0.36 + √0.008) / −0.0032 ≈
                // 84.55. Both results lie inside their segment's input span.
                input = parent.A2.Equals(0)
                            ? (outputMatcher.value - parent.A0)/parent.A1
                            : (-parent.A1 + Math.Sqrt(parent.A1*parent.A1 - 4.0*parent.A2*(parent.A0 - outputMatcher.value)))/(2.0*parent.A2);
            }

            if (input > MaxInput && input - MaxInput < 0.0001)
                input = MaxInput;
            if (input < MinInput && MinInput - input < 0.0001)
                input = MinInput;

            return input;
        }

	    private sealed class InputRangeMatcher
	    {
	        public double value;

	        internal bool Contains(Segment segment)
	        {
	            return value >= segment.MinInput && value <= segment.MaxInput;
	        }
	    }

	    private sealed class OutputRangeMatcher
	    {
	        public double value;

	        internal bool Contains(Segment segment)
	        {
	            return value >= segment.MinOutput && value <= segment.MaxOutput;
	        }
	    }
	}
}
