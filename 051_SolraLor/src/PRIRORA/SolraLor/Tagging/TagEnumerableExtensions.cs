using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SolraLor.Tagging
{
    public static class TagEnumerableExtensions
    {
        /// <summary>
        /// The tags as one line of text, each as its <see cref="object.ToString"/>, optionally in
        /// double quotes, joined by <paramref name="separator"/> and optionally wrapped in braces.
        /// </summary>
        public static string AsString(this IEnumerable<ITag> tags, bool includeBraces = true, bool quoteValues = false, string separator = ", ")
        {
            var text = string.Join(separator, tags.Select(tag => quoteValues ? "\"" + tag + "\"" : tag.ToString()));
            return includeBraces ? "{" + text + "}" : text;
        }
    }
}
