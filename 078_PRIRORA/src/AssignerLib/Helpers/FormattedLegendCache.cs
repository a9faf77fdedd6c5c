namespace PRIRORA.AssignerLib.Helpers {
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// A helper for use when you have a large amount of legends which are dynamically generated but are basically format strings.
    /// It will hold a predefined set of format strings and return a string[] array of Legends depending on the format parameters.
    /// </summary>
    public class FormattedLegendCache {
        private readonly string[] templateFormatStrings;
        private readonly Dictionary<CacheKey, string[]> cachedLegends = new Dictionary<CacheKey, string[]>();

        /// <summary>
        /// Default constructor to, this will take a set of format strings and is thereafter ready to return a set of legends based on given parameters.
        /// </summary>
        /// <param name="templateFormatStrings">An array of format strings defining the structure of the set of legends to be returned.</param>
        public FormattedLegendCache(string[] templateFormatStrings) {
            this.templateFormatStrings = templateFormatStrings;
        }

        /// <summary>
        /// Returns the legends formatted with the given parameters, cached by all the parameters.
        /// </summary>
        /// <param name="formatParameters">Parameters for the format strings.</param>
        /// <returns>The formatted legends.</returns>
        public string[] GetLegends(params object[] formatParameters) {
            // The key chains every parameter, each key holding the rest of the parameters as its
            // second part. With no parameters at all the key is null and the lookup throws.
            var cacheKey = formatParameters.Reverse().Aggregate((CacheKey)null, (rest, parameter) => new CacheKey(parameter, rest));

            string[] legends;
            if (!cachedLegends.TryGetValue(cacheKey, out legends)) {
                // Each template gets the full parameter array, so a template that refers to {2}
                // throws FormatException when fewer than three parameters are given.
                legends = templateFormatStrings.Select(template => string.Format(template, formatParameters)).ToArray();
                // The dictionary has no lock and no eviction, so concurrent callers race, and
                // every distinct key stays cached for the life of the object.
                cachedLegends.Add(cacheKey, legends);
            }

            return legends;
        }

        /// <summary>
        /// The key compares by value, using object.Equals on each part, and a null part is allowed.
        /// </summary>
        private class CacheKey {
            private readonly object param1;
            private readonly object param2;

            public CacheKey(object param1, object param2) {
                this.param1 = param1;
                this.param2 = param2;
            }

            public override bool Equals(object obj) {
                if (ReferenceEquals(this, obj)) {
                    return true;
                }

                var other = obj as CacheKey;

                if (other == null) {
                    return false;
                }

                return IsEqualTo(other);
            }

            private bool IsEqualTo(CacheKey other) {
                return Equals(param1, other.param1) && Equals(param2, other.param2);
            }

            public override int GetHashCode() {
                unchecked {
                    // Standard combine: multiplying by 397 spreads the first hash before XOR, so
                    // (a, b) and (b, a) usually hash differently; unchecked lets the product wrap
                    // instead of overflowing.
                    return (((param1 != null ? param1.GetHashCode() : 0) * 397) ^ (param2 != null ? param2.GetHashCode() : 0));
                }
            }
        }
    }
}
