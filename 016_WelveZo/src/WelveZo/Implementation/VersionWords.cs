/*
 * Packs a version into one word, with the major in the high 16 bits and the minor in the low 16,
 * and unpacks it the same way. For example, 1.4 becomes 0x00010004, which is 65540.
 */
namespace WelveZo.Implementation
{
    internal static class VersionWords
    {
        public static uint ToWord(this PRIRORA.WelveZo.Version version)
        {
            return (uint) version.Major << 16 | version.Minor;
        }

        public static PRIRORA.WelveZo.Version FromWord(uint word)
        {
            return new PRIRORA.WelveZo.Version(MajorPart(word), MinorPart(word));
        }

        private static ushort MajorPart(uint word)
        {
            return (ushort) (word >> 16);
        }

        private static ushort MinorPart(uint word)
        {
            return (ushort) (word & 65535U);
        }
    }
}
