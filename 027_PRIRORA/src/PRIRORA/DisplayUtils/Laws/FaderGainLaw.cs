/*
 * Converts between a control position and a dB value using a fixed ten-point table of dB values
 * paired with fader data positions, interpolating linearly between neighbouring points. The
 * constructor rescales the table's position column onto the caller's control range.
 * ControlToFunction and FunctionToControl then both use Lookup, in opposite directions over the
 * same two arrays. UseMe limits the law to decibel parameters whose travel range is exactly
 * OffValue to the table's top dB value, and the constructor refuses any other parameters.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.Laws
{
	public class FaderGainLaw : ILaw
    {
        /// <summary>
        /// Must stay in ascending order, because Lookup runs Array.BinarySearch over it.
        /// </summary>
        private static readonly double[] StdLogFaderX = new[]
                { 
                         -85.0,
                         -50.0,
                        -40.0,
                        -30.0,
                        -20.0,
                         -10.0,
                          -5.0,
                           0.0,
                           5.0,
                          10.0
        };
	    private const double StdLogFaderFirstPosition = 20.0;
	    private const double CsFaderDataMinimum = 0.0;

	    private static readonly double[] StdLogFaderY = new[]
                { 
                            StdLogFaderFirstPosition,
                                414.0,
                                838.0,
                                1303.0,
                                1816.0,
                                2368.0,
                                2802.0,
                                3241.0,
                                3674.0,
                                4095.0
        };

	    private static readonly int PointCount = StdLogFaderX.Length;
	    private static readonly int FirstIndex = 0;
	    private static readonly int LastIndex = PointCount - 1;

	    /// <summary>
	    /// Equals 4095, so table positions are rescaled as fractions of 4095.
	    /// </summary>
	    private static readonly double FaderDataRange = StdLogFaderY[LastIndex] - CsFaderDataMinimum;

	    /// <summary>
	    /// Returned for control positions at or below the bottom of the table. A parameter's
	    /// TravelMin must equal this value for UseMe to accept it.
	    /// </summary>
	    private static readonly double OffValue = -10000.0;

	    private static readonly double MaxFunctionValue = StdLogFaderX[LastIndex];
	    private static readonly double MinFunctionValue = StdLogFaderX[FirstIndex];

	    /// <summary>
	    /// Filled per instance by the constructor and ascending whenever maxControlPosition exceeds
	    /// minControlPosition. BinarySearch in Lookup relies on that order.
	    /// </summary>
	    private readonly double[] controlPositions = new double[PointCount];

	    /// <summary>
	    /// The two table columns must pair up point for point.
	    /// </summary>
	    static FaderGainLaw()
		{ 
			PriroraAssert.Assert(StdLogFaderX.Length == StdLogFaderY.Length);
			PriroraAssert.Assert(StdLogFaderX.Length == PointCount);
		}

        public FaderGainLaw(RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition)
		{
            if (!UseMe(prepareEventArgs))
                throw new ArgumentException("Function's prepareEventArgs incompatible with FaderGainLaw");

            this.minControlPosition = minControlPosition;
            this.maxControlPosition = maxControlPosition;

            // For example, a control range of 0..1 gives a scale of 1/4095, so the first point
            // maps to 20/4095 ≈ 0.0049 and the last point maps to 1.0.
            double scale = (this.maxControlPosition - this.minControlPosition) / FaderDataRange;

            for (int i = 0; i < PointCount; i++)
            {
                controlPositions[i] = (StdLogFaderY[i] - CsFaderDataMinimum) * scale + this.minControlPosition;
            }
        }
        private readonly double minControlPosition;
        public static bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            RealPrepareEventArgs real = prepareEventArgs as RealPrepareEventArgs;
            // The travel bounds are compared with exact double equality, so a TravelMin of, say,
            // −9999.99 rejects this law.
            return real != null && 
                   real.DisplayAs == DisplayAs.Decibel && 
                   real.TravelMin == OffValue && 
                   real.TravelMax == MaxFunctionValue;
        }

        bool ILaw.UseMe(PrepareEventArgs prepareEventArgs)
        {
            return UseMe(prepareEventArgs);
        }

        private readonly double maxControlPosition;

	    private static double Interpolate(double x, double x0, double x1, double y0, double y1)
        {
            double fraction = (x - x0)/(x1 - x0);

            return y0 + fraction*(y1 - y0);
        }

        /// <summary>
        /// A negative BinarySearch result is the complement of the insertion point. Position 0
        /// means x lies below the first table point and clamps to the first y. A position past the
        /// last index clamps to the last y. Anything else interpolates between the two surrounding
        /// points. An exact match returns its y unchanged.
        /// </summary>
        private static double Lookup(double x, double[] xValues, double[] yValues)
        {
            int index = Array.BinarySearch(xValues, x);
            double result;
            if (index < 0)
            {
                index = ~index;
                if (index <= FirstIndex)
                    result = yValues[FirstIndex];
                else if (index > LastIndex)
                    result = yValues[LastIndex];
                else
                    result = Interpolate(x, xValues[index - 1], xValues[index],
                                          yValues[index - 1], yValues[index]);
            }
            else
                result = yValues[index];
            return result;
        }

        public double ControlToFunction(double controlPosition)
        {
            double functionValue;
            // With a control range of 0..4095, the positions equal the raw table. A position of
            // 626 lies halfway between 414 and 838, so it gives −50 + 0.5 × 10 = −45 dB.
            if (controlPosition < controlPositions[FirstIndex] || controlPosition == minControlPosition)
                functionValue = OffValue;
            else if (controlPosition >= maxControlPosition)
                functionValue = MaxFunctionValue;
            else
                functionValue = Lookup(controlPosition, controlPositions, StdLogFaderX);
            return functionValue;
        }

		public double FunctionToControl(double functionValue)
        {
			double controlPosition;
            // Values below the bottom of the table go to the minimum control position. Values
            // above 10 dB clamp to the last table position through Lookup.
            if (functionValue < MinFunctionValue) 
                controlPosition = minControlPosition;
            else
                controlPosition = Lookup(functionValue, StdLogFaderX, controlPositions);
            return controlPosition;
        }
    }
}
