namespace PRIRORA.SolraLor {
    public static class LayersExtensions {
        /// <summary>
        /// Determines whether all bits of the flag are set.
        /// </summary>
        /// <returns><c>true</c>, if all bits of the flag are set, <c>false</c> otherwise.</returns>
        /// <param name="layers">Layers.</param>
        /// <param name="layer">Layer.</param>
        public static bool HasBitFlag(this Layers layers, Layers layer) {
            // A zero flag always matches.
            return (layers & layer) == layer;
        }

        /// <summary>
        /// Determines whether any bit of the flag is set.
        /// </summary>
        /// <returns><c>true</c>, if any bit of the flag is set, <c>false</c> otherwise.</returns>
        /// <param name="layers">Layers.</param>
        /// <param name="layer">Layer.</param>
        public static bool HasAnyFlag(this Layers layers, Layers layer) {
            // True if any bit overlaps. A zero flag never matches.
            return (layers & layer) != 0;
        }
    }
}
