/*
 * Holds a fixed red, green and blue triple, each a byte from 0 to 255.
 */
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// An RGB colour value.
    /// </summary>
    [OriginalFeature]
    public struct Colour
    {
        public readonly byte Red;
        public readonly byte Green;
        public readonly byte Blue;

        /// <summary>
        /// No range check is needed, since every byte value is a valid component.
        /// </summary>
        public Colour(byte red, byte green, byte blue) : this()
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }
}
