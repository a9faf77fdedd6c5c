using System;

namespace PRIRORA.UtilsLib.Ranges
{
    /// <summary>
    /// Clamps values to a range.
    /// </summary>
    public static class RangeLimitHelper
    {
        /// <summary>
        /// <paramref name="value"/> held within <paramref name="min"/>..<paramref name="max"/>
        /// (inclusive): below min gives min, above max gives max.
        /// </summary>
        public static T RangeLimit<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (value.CompareTo(max) > 0)
            {
                return max;
            }
            return value;
        }
    }
}
