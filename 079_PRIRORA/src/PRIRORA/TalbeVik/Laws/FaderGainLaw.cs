/*
 * Converts between a control position and a gain in dB using a piecewise-linear table whose dB
 * points and raw positions the static constructor picks by product family. The instance
 * constructor rescales the raw positions into the caller's control range and stores them in
 * cancelCache. ControlToFunction interpolates from cancelCache to mapDbs, and FunctionToControl
 * does the reverse; both go through LookupInterpolate. UseMe accepts only RealPrepareEventArgs
 * shown as gain whose travel runs from -10000 to the table's top dB value, and the constructor
 * throws for anything else.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.TalbeVik.Laws
{
	public class FaderGainLaw : ILaw
	{
		private static readonly double[] mapDbs;
		private static readonly double ledZero;
		private const double mapLedZeroTravel = 0.0;
		private static readonly double[] mapLedPositions;
		private static readonly int mapCount;
		private const int firstIndex = 0;
		private static readonly int lastIndex;
		private static readonly double rawRange;
		private const double travelMin = -10000.0;
		private static readonly double travelMax;
		private static readonly double dbMin;

		private readonly double minControlPosition;
		private readonly double maxControlPosition;

		/// <summary>
		/// Control position of each table point for this instance, in the same order as mapDbs; it
		/// must stay ascending because LookupInterpolate binary-searches it.
		/// </summary>
		private readonly double[] cancelCache = new double[mapCount];

		/// <summary>
		/// Both tables must have equal length and ascend, since lookups binary-search them and
		/// treat lastIndex as the end of either array.
		/// </summary>
		static FaderGainLaw()
		{
			if (Options.Options.IsLiveFamily || Options.Options.IsBroadcastFamily || Options.Options.IsDanteControllerFamily)
			{
				mapDbs = new double[10] { -85.0, -50.0, -40.0, -30.0, -20.0, -10.0, -5.0, 0.0, 5.0, 10.0 };
				ledZero = 20.0;
				mapLedPositions = new double[10]
				{
					0.0 + ledZero,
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
			}
			else if (Options.Options.IsControlRoomCoreFamily)
			{
				mapDbs = new double[10] { -85.0, -60.0, -40.0, -30.0, -20.0, -10.0, -5.0, 0.0, 6.0, 12.0 };
				ledZero = 1343.0;
				mapLedPositions = new double[10]
				{
					0.0 + ledZero,
					4123.0,
					7497.0,
					11177.0,
					14908.0,
					19619.0,
					23043.0,
					26409.0,
					29953.0,
					32767.0
				};
			}
			else
			{
				// After the assert, a two-point table still fills every static field, so the class
				// stays usable.
				PriroraAssert.Fail("No FaderGainLaw specified for this product family");
				mapDbs = new double[2] { -85.0, 10.0 };
				ledZero = 20.0;
				mapLedPositions = new double[2]
				{
					0.0 + ledZero,
					4095.0
				};
			}
			PriroraAssert.Assert(mapDbs.Length == mapLedPositions.Length);
			mapCount = mapDbs.Length;
			lastIndex = mapCount - 1;
			// Raw positions are measured from zero travel, so with the first table the raw range
			// is 4095.
			rawRange = mapLedPositions[lastIndex] - mapLedZeroTravel;
			travelMax = mapDbs[lastIndex];
			dbMin = mapDbs[firstIndex];
		}
		
		public FaderGainLaw(RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition)
		{
			if (!UseMe(prepareEventArgs))
			{
				throw new ArgumentException("Function's prepareEventArgs incompatible with FaderGainLaw");
			}
			this.minControlPosition = minControlPosition;
			this.maxControlPosition = maxControlPosition;
			// Example: with the first table and control range 0..1000, scale is 1000/4095, so the
			// first point (raw 20) lands near 4.88 and 0 dB (raw 3241) near 791.5.
			double scale = (this.maxControlPosition - this.minControlPosition) / rawRange;
			for (int i = 0; i < mapCount; i++)
			{
				double ledTravel = mapLedPositions[i] - mapLedZeroTravel;
				cancelCache[i] = ledTravel * scale + this.minControlPosition;
			}
		}

		public static bool UseMe(PrepareEventArgs prepareEventArgs)
		{
			RealPrepareEventArgs realPrepareEventArgs = prepareEventArgs as RealPrepareEventArgs;
			// Travel bounds are compared for exact equality, so TravelMax must equal the top dB
			// entry (10 or 12 depending on family).
			return realPrepareEventArgs != null && realPrepareEventArgs.DisplayAs == DisplayAs.DisplayAsGain && realPrepareEventArgs.TravelMin == travelMin && realPrepareEventArgs.TravelMax == travelMax;
		}

		bool ILaw.UseMe(PrepareEventArgs prepareEventArgs)
		{
			return UseMe(prepareEventArgs);
		}

		private static double LinearInterpolate(double xIn, double xMin, double xMax, double yMin, double yMax)
		{
			double fraction = (xIn - xMin) / (xMax - xMin);
			return yMin + fraction * (yMax - yMin);
		}

		private static double LookupInterpolate(double xIn, double[] xValues, double[] yValues)
		{
			// When the value is not found, BinarySearch returns the complement of its insertion
			// index; index 0 means below the first entry, and an index past lastIndex means above
			// the last, and both are clamped to the end values.
			int index = Array.BinarySearch(xValues, xIn);
			double result;
			if (index < 0)
			{
				index = ~index;
				if (index <= 0)
				{
					result = yValues[0];
				}
				else if (index > lastIndex)
				{
					result = yValues[lastIndex];
				}
				else
				{
					result = LinearInterpolate(xIn, xValues[index - 1], xValues[index], yValues[index - 1], yValues[index]);
				}
			}
			else
			{
				result = yValues[index];
			}
			return result;
		}

		public double ControlToFunction(double controlPosition)
		{
			double result;
			// Positions below the first table point, or exactly at the minimum, return travelMin
			// (-10000) instead of the table's lowest dB. With the 0..1000 example, anything under
			// about 4.88 gives -10000.
			if (controlPosition < cancelCache[0] || controlPosition == minControlPosition)
			{
				result = travelMin;
			}
			else if (controlPosition >= maxControlPosition)
			{
				result = travelMax;
			}
			else
			{
				result = LookupInterpolate(controlPosition, cancelCache, mapDbs);
			}
			return result;
		}

		public double FunctionToControl(double functionValue)
		{
			double result;
			// Values below the table's lowest dB (-85), such as the -10000 bottom of travel, go
			// straight to the minimum position; values above the top dB clamp to the last cached
			// position inside LookupInterpolate.
			if (functionValue < dbMin)
			{
				result = minControlPosition;
			}
			else
			{
				result = LookupInterpolate(functionValue, mapDbs, cancelCache);
			}
			return result;
		}
	}
}
