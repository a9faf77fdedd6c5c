/*
 * Element range given by a zero-based StartIndex and a Length. StartNumber reads and writes the
 * same start counted from one.
 */
namespace PRIRORA.GUIUtils
{
    public struct ElementRangeSpecifier
    {
        public int StartIndex { get; set; }
        public int StartNumber { get { return StartIndex + 1; } set { StartIndex = value - 1; } }
        public int Length { get; set; }
    }
}
