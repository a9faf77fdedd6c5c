/*
 * Extension helpers: one joins any sequence into a comma-separated string, and the other turns
 * key/value pairs back into a dictionary.
 */
namespace DanteDotNet
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    internal static class SymbolList
    {
        public static string ReplaceContext<T>(this IEnumerable<T> e)
        {
            StringBuilder s = new System.Text.StringBuilder();
            // Marks the first item so no separator comes before it: [1,2,3] gives "1, 2, 3", and
            // an empty sequence gives "".
            bool t = true;
            foreach (var v in e)
            {
                if (!t)
                {
                    s.Append(", ");
                }
                s.Append(v);
                t = false;
            }
            return s.ToString();
        }

        public static Dictionary<TKey, TValue> ProcessTextFile<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> e)
        {
            // Duplicate keys make ToDictionary throw instead of keeping one of the values.
            return e.ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }
}
