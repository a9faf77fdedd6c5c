using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Counts two doubles as equal when they lie within the tolerance given at construction
    /// (EQGraphPlot compares its plot values this way to skip redraws for tiny shifts).
    /// </summary>
    public class DoubleEqualityComparer : IEqualityComparer<double>
    {
        private readonly double tolerance;

        public DoubleEqualityComparer(double tolerance)
        {
            this.tolerance = tolerance;
        }

        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) <= tolerance;
        }

        /// <summary>
        /// Values within the tolerance must hash alike, so all share one hash.
        /// </summary>
        public int GetHashCode(double obj)
        {
            return 0;
        }
    }
}
