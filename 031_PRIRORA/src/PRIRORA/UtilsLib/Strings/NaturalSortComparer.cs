using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Compares strings so that runs of digits compare by their number: "Slot2" comes before
    /// "Slot10". Other characters compare ordinally, ignoring case unless the comparer is case
    /// sensitive. A null string sorts first.
    /// </summary>
    public sealed class NaturalSortComparer : IComparer<string>
    {
        public static readonly NaturalSortComparer Ascending = new NaturalSortComparer(false, false);
        public static readonly NaturalSortComparer Descending = new NaturalSortComparer(true, false);
        public static readonly NaturalSortComparer AscendingCaseSensitive = new NaturalSortComparer(false, true);
        public static readonly NaturalSortComparer DescendingCaseSensitive = new NaturalSortComparer(true, true);

        private readonly bool m_descending;
        private readonly StringComparison m_comparison;

        private NaturalSortComparer(bool descending, bool caseSensitive)
        {
            m_descending = descending;
            m_comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        }

        public int Compare(string x, string y)
        {
            int result = CompareAscending(x, y);
            return m_descending ? -result : result;
        }

        private int CompareAscending(string x, string y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            int ix = 0, iy = 0;
            while (ix < x.Length && iy < y.Length)
            {
                int result;
                if (char.IsDigit(x[ix]) && char.IsDigit(y[iy]))
                {
                    result = CompareNumbers(x, ref ix, y, ref iy);
                }
                else
                {
                    result = string.Compare(x, ix, y, iy, 1, m_comparison);
                    ix++;
                    iy++;
                }

                if (result != 0)
                    return result;
            }

            // Equal up to the shorter length: the shorter string comes first.
            return (x.Length - ix).CompareTo(y.Length - iy);
        }

        /// <summary>
        /// Compares the digit runs starting at ix and iy by value, then by length (so "02" follows
        /// "2"), and moves both indexes past their runs.
        /// </summary>
        private static int CompareNumbers(string x, ref int ix, string y, ref int iy)
        {
            int startX = ix, startY = iy;
            while (ix < x.Length && char.IsDigit(x[ix]))
                ix++;
            while (iy < y.Length && char.IsDigit(y[iy]))
                iy++;

            string digitsX = x.Substring(startX, ix - startX).TrimStart('0');
            string digitsY = y.Substring(startY, iy - startY).TrimStart('0');

            int result = digitsX.Length.CompareTo(digitsY.Length);
            if (result == 0)
                result = string.CompareOrdinal(digitsX, digitsY);
            if (result == 0)
                result = (ix - startX).CompareTo(iy - startY);
            return result;
        }
    }
}
