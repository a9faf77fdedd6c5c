/*
 * Extension methods that join a sequence's items into one comma-separated string and build a
 * dictionary from a sequence of key/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DanteDotNet
{
    internal static class EnumerableExtensions
    {
        public static String ToCommaSeparatedString<T>(this IEnumerable<T> e)
        {
            StringBuilder builder = new StringBuilder();

            Boolean first = true;

            foreach( var item in e )
            {
                // Putting the separator before every item except the first avoids a trailing
                // comma; an empty sequence gives an empty string.
                if( !first ) builder.Append( ", " );

                builder.Append( item );

                first = false;
            }

            return builder.ToString();
        }

        /// <summary>
        /// ToDictionary throws on a duplicate key.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionaryFromPairs<TKey, TValue>(
            this IEnumerable<KeyValuePair<TKey, TValue>> e )
            => e.ToDictionary(
                pair => pair.Key,
                pair => pair.Value );
    }
}
