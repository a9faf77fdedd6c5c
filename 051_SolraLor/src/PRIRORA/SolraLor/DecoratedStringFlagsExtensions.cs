/*
 * Checks whether a decorated-string flag set holds every bit of a given flag; a zero flag always
 * passes.
 */
namespace PRIRORA.SolraLor {
    public static class DecoratedStringFlagsExtensions {
        public static bool HasBitFlag(this DecoratedStringFlags decoratedStringFlags, DecoratedStringFlags flag) {
            return (decoratedStringFlags & flag) == flag;
        }
    }
}
