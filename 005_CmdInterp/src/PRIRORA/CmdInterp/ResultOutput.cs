using System;
using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Listing helpers of commands that print many results. Callers write
    /// "using static PRIRORA.CmdInterp.ResultOutput;" to use the delegates by their short names.
    /// </summary>
    public static class ResultOutput
    {
        /// <summary>Narrows a listing; filters chain by taking each other's output.</summary>
        public delegate IEnumerable<T> Filter<T>(IEnumerable<T> input);

        /// <summary>The items to list, passed through <paramref name="filter"/> unless it is null.</summary>
        public delegate T[] GetResults<T>(Filter<T> filter);

        /// <summary>
        /// Prints each item with <paramref name="print"/>, pausing after every
        /// <paramref name="blockSize"/> items until Enter is typed; "q" (or the end of input) stops
        /// the listing.
        /// </summary>
        public static void PrintInBlocks<T>(this IEnumerable<T> items, Action<T> print, int blockSize)
        {
            int count = 0;
            foreach (var item in items)
            {
                if (count > 0 && count % blockSize == 0)
                {
                    Console.Write("-- {0} shown: Enter for more, q to stop --", count);
                    string answer = Console.In.ReadLine();
                    if (answer == null || answer.Trim().StartsWith("q", StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                }
                print(item);
                count++;
            }
        }
    }
}
