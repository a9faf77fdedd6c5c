/*
 * Compares gain and level values using a fixed absolute tolerance of 0.001, so 1.0 and 1.0005
 * count as equal while 1.0 and 1.002 do not.
 */
using System;

namespace PRIRORA.IODevice.Parameter
{
    public class DecibelUtils
    {
        public const double GainDeltaThreshold = 0.001;
        public static bool GainsAreConsideredEqual(double first, double second)
        {
            return Math.Abs(first - second) < GainDeltaThreshold;
        }

        public const double LevelDeltaThreshold = 0.001;
        public static bool LevelsAreConsideredEqual(double first, double second)
        {
            return Math.Abs(first - second) < LevelDeltaThreshold;
        }
    }
}
