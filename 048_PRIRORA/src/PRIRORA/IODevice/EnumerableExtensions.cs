using System;
using System.Collections.Generic;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Extensions to the IEnumerable interface.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Write each item of a sequence to the console, one per line.
        /// </summary>
        static public void DisplayOnePerLine( this IEnumerable<object> objects )
        {
            // A null sequence throws when the loop starts; null items are written as the text
            // "null".
            foreach ( var target in objects )
            {
                // Each line starts with a single space.
                Console.WriteLine( " {0}", target ?? "null" );
            }
        }
    }
}
