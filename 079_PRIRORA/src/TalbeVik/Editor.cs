/*
 * Maps an input range onto an output range with a straight middle section and, when nearest
 * outputs are given, a quadratic section over the outer quarter of the input at that end. Each
 * quadratic meets the line with the same value and slope, so the curve has no kinks. CloneProcess
 * evaluates output from input, and UnregisterPage inverts it by solving the matching region's
 * quadratic. Example: inputs 0..100, outputs 0..100 with nearest outputs 30 and 70 give a line
 * through (25,30) and (75,70) with slope 0.8.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVik
{
	internal class Editor
	{
		/// <summary>
		/// Holds the value so Contains can serve as the FirstOrDefault predicate; both range ends
		/// are inclusive.
		/// </summary>
		private sealed class InputMatcher
		{
			public double value;

			internal bool Contains(Region region)
			{
				return value >= region.MinInput && value <= region.MaxInput;
			}
		}

		private sealed class OutputMatcher
		{
			public double value;

			internal bool Contains(Region region)
			{
				return value >= region.MinOutput && value <= region.MaxOutput;
			}
		}

		/// <summary>
		/// One piece of the curve: output = A2·x² + A1·x + A0, with x as the absolute input rather
		/// than an offset from MinInput.
		/// </summary>
		private class Region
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
				get
				{
					return minOutput;
				}
				set
				{
					minOutput = value;
				}
			}

			public double MaxOutput
			{
				get
				{
					return maxOutput;
				}
				set
				{
					maxOutput = value;
				}
			}

			public double MinInput
			{
				get
				{
					return minInput;
				}
				set
				{
					minInput = value;
				}
			}

			public double MaxInput
			{
				get
				{
					return maxInput;
				}
				set
				{
					maxInput = value;
				}
			}

			public double A0
			{
				get
				{
					return a0;
				}
				set
				{
					a0 = value;
				}
			}

			public double A1
			{
				get
				{
					return a1;
				}
				set
				{
					a1 = value;
				}
			}

			public double A2
			{
				get
				{
					return a2;
				}
				set
				{
					a2 = value;
				}
			}
		}

		private const double NearestRangeSize = 0.25;

		private double minInputValue;

		private double maxInputValue;

		private double minOutputValue;

		private double maxOutputValue;

		private readonly List<Region> regions;

		public double MinInput
		{
			get
			{
				return minInputValue;
			}
			private set
			{
				minInputValue = value;
			}
		}

		public double MaxInput
		{
			get
			{
				return maxInputValue;
			}
			private set
			{
				maxInputValue = value;
			}
		}

		public double MinOutput
		{
			get
			{
				return minOutputValue;
			}
			private set
			{
				minOutputValue = value;
			}
		}

		public double MaxOutput
		{
			get
			{
				return maxOutputValue;
			}
			private set
			{
				maxOutputValue = value;
			}
		}

		public Editor(double minInput, double maxInput, double minOutput, double maxOutput, double nearestMinOutput = double.NaN, double nearestMaxOutput = double.NaN)
		{
			MinInput = minInput;
			MaxInput = maxInput;
			MinOutput = minOutput;
			MaxOutput = maxOutput;
			double inputRange = MaxInput - MinInput;
			bool hasNearestMin = !double.IsNaN(nearestMinOutput);
			bool hasNearestMax = !double.IsNaN(nearestMaxOutput);
			double linearMinInput;
			double linearMaxInput;
			double linearMinOutput;
			if (hasNearestMin)
			{
				// The line starts a quarter of the input range in, e.g. at 25 for inputs 0..100.
				linearMinInput = MinInput + inputRange * NearestRangeSize;
				linearMinOutput = nearestMinOutput;
			}
			else
			{
				linearMinInput = MinInput;
				linearMinOutput = MinOutput;
			}
			double linearMaxOutput;
			if (hasNearestMax)
			{
				linearMaxInput = MaxInput - inputRange * NearestRangeSize;
				linearMaxOutput = nearestMaxOutput;
			}
			else
			{
				linearMaxInput = MaxInput;
				linearMaxOutput = MaxOutput;
			}
			// Slope of the middle line, which the end regions also match where they join it; in
			// the example it is (70-30)/(75-25) = 0.8.
			double slope = (linearMaxOutput - linearMinOutput) / (linearMaxInput - linearMinInput);
			regions = new List<Region>();
			if (hasNearestMin)
			{
				// Regions are added lowest input first, so FirstOrDefault returns the lower region
				// at a shared boundary, where both give the same value.
				regions.Add(CreateLowerRegion(MinInput, MinInput + inputRange * NearestRangeSize, MinOutput, nearestMinOutput, slope));
			}
			regions.Add(new Region
			{
				MinInput = linearMinInput,
				MaxInput = linearMaxInput,
				MinOutput = linearMinOutput,
				MaxOutput = linearMaxOutput,
				A0 = linearMinOutput - slope * linearMinInput,
				A1 = slope,
				A2 = 0.0
			});
			if (hasNearestMax)
			{
				regions.Add(CreateUpperRegion(MaxInput - inputRange * NearestRangeSize, MaxInput, nearestMaxOutput, MaxOutput, slope));
			}
		}

		/// <summary>
		/// Quadratic from (minInput, minOutput) to (maxInput, maxOutput) whose slope at minInput
		/// equals the line's. Example: 75..100 to 70..100 with slope 0.8 gives A2 = 0.016, A1 =
		/// -1.6 and A0 = 100, so x = 100 gives 100.
		/// </summary>
		private static Region CreateUpperRegion(double minInput, double maxInput, double minOutput, double maxOutput, double slope)
		{
			double inputRange = maxInput - minInput;
			double a2 = ((maxOutput - minOutput) / inputRange - slope) / inputRange;
			double a1 = slope - 2.0 * minInput * a2;
			double a0 = minOutput - minInput * (a1 + minInput * a2);
			return new Region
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
		/// Quadratic over the span whose slope at maxInput equals the line's, with startSlope
		/// chosen so it still reaches maxOutput. Example: 0..25 to 0..30 with slope 0.8 gives
		/// startSlope 1.6, A2 = -0.016 and A0 = 0, so x = 25 gives 40 - 10 = 30.
		/// </summary>
		private static Region CreateLowerRegion(double minInput, double maxInput, double minOutput, double maxOutput, double slope)
		{
			double inputRange = maxInput - minInput;
			double outputRange = maxOutput - minOutput;
			double startSlope = 2.0 * outputRange / inputRange - slope;
			double a2 = (slope - outputRange / inputRange) / inputRange;
			double a1 = startSlope - 2.0 * minInput * a2;
			double a0 = minOutput - minInput * (startSlope - minInput * a2);
			return new Region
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

		public double CloneProcess(double inputValue)
		{
			InputMatcher matcher = new InputMatcher();
			matcher.value = inputValue;
			PriroraAssert.Assert(MinInput <= matcher.value);
			PriroraAssert.Assert(matcher.value <= MaxInput);
			// Input outside every region fails the assert below and falls back to MinOutput.
			Region region = regions.FirstOrDefault(matcher.Contains);
			double output;
			if (region == null)
			{
				PriroraAssert.Assert(b: false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");
				output = MinOutput;
			}
			else
			{
				output = region.A2 * matcher.value * matcher.value + region.A1 * matcher.value + region.A0;
			}
			// Rounding can overshoot the bounds by a tiny amount; results within 0.0001 are
			// snapped back to the bound, and larger deviations pass through unchanged.
			if (output > MaxOutput && output - MaxOutput < 0.0001)
			{
				output = MaxOutput;
			}
			if (output < MinOutput && MinOutput - output < 0.0001)
			{
				output = MinOutput;
			}
			return output;
		}

		public double UnregisterPage(double outputValue)
		{
			OutputMatcher matcher = new OutputMatcher();
			matcher.value = outputValue;
			PriroraAssert.Assert(MinOutput <= matcher.value);
			PriroraAssert.Assert(matcher.value <= MaxOutput);
			Region region = regions.FirstOrDefault(matcher.Contains);
			double input;
			if (region == null)
			{
				PriroraAssert.Assert(b: false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");
				input = MinInput;
			}
			else
			{
				// The linear region has A2 set exactly to 0, so it is solved directly; otherwise
				// the + root of the quadratic formula is used. Example: output 30 in the lower
				// region gives a discriminant of 2.56 - 1.92 = 0.64 and (-1.6 + 0.8) / -0.032 =
				// 25.
				input = (region.A2.Equals(0.0) ? ((matcher.value - region.A0) / region.A1) : ((0.0 - region.A1 + Math.Sqrt(region.A1 * region.A1 - 4.0 * region.A2 * (region.A0 - matcher.value))) / (2.0 * region.A2)));
			}
			// Same 0.0001 snapping as CloneProcess, applied to the input bounds.
			if (input > MaxInput && input - MaxInput < 0.0001)
			{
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
